/*
 * Counts myTime down by scaled time and invokes myCompleteAction once it reaches zero, then
 * removes either itself or its whole GameObject.
 */
using UnityEngine;

namespace SubClass
{
	public class Timer_Simple : MonoBehaviour
	{
		private void Update()
		{
			this.myTime -= Game_Manager.timeScaled;
			// A start value of zero or less fires on the first Update.
			if (this.myTime <= 0f)
			{
				this.myCompleteAction();
				if (this.destroyAttached)
				{
					Object.Destroy(base.gameObject);
					return;
				}
				Object.Destroy(this);
			}
		}

		public float myTime;

		public Timer_Main.TimerComplete myCompleteAction;

		public bool destroyAttached;
	}
}
