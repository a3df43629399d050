/*
 * Declares a MonoBehaviour with no fields or methods of its own.
 */
using Prinelix.Utilities;
using UnityEngine;

public class SaveTesterSpawner : MonoBehaviour
{
   
}
