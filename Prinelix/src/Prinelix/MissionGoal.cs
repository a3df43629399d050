/*
 * MissionGoalBase is the base for scene goals: it raises UpdateCompletion and Completed and drops
 * all subscribers when destroyed. NullMissionGoal is a placeholder at the zero vector that reports
 * full completion.
 */
using System;
using UnityEngine;

namespace Prinelix
{
	public class NullMissionGoal : IMissionGoal
	{
		public string Name { get { return "<NO GOAL>"; } }
		public Vector3 Location { get; }

		public float GetCompletionPercent() { return 1; }

		public event Action UpdateCompletion; 
		public event Action Completed; 
	}

	public abstract class MissionGoalBase : MonoBehaviour, IMissionGoal
	{
		public abstract string Name { get; }
		public abstract Vector3 Location { get; }
		public abstract float GetCompletionPercent();

		public event Action UpdateCompletion;
		/// <summary>
		/// The value argument is not forwarded, so subscribers must call GetCompletionPercent to
		/// get the current progress.
		/// </summary>
		public virtual void OnUpdateCompletion(float value) { if (UpdateCompletion != null)UpdateCompletion(); }

		public event Action Completed;
		public virtual void OnCompleted() { if (Completed != null) Completed(); }

		#region Unity Events
		protected virtual void OnDestroy()
		{
			UpdateCompletion = null;
			Completed = null;
		}
		#endregion
	}
}
