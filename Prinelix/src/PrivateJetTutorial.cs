/*
 * Singleton that polls FindLifeRaft every frame until PrivateJet sets it after the crash. Four
 * seconds later it raises one new-objective notification pointing to the life raft.
 */
using System.Collections;
using Prinelix;
using Prinelix.Events;
using Prinelix.UI;
using Prinelix.Utilities.UGUI;
using UnityEngine;

public class PrivateJetTutorial : Singleton<PrivateJetTutorial>
{
    public bool FindLifeRaft;

    private IEnumerator Start()
    {
        while (!FindLifeRaft)
        {
            yield return null;
        }
        yield return new WaitForSeconds(4f);
        EventManager.RaiseEvent(new NewObjectiveNotificationEvent(new ObjectiveNotification("Get to a " + UGUITools.FormatColor("Life Raft", "FFE400") + " on the surface.")));
    }
}
