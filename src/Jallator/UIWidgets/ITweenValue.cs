/*
 * Contract for a tweened value: validity check, percentage step, finish, timing.
 */
using UnityEngine;

namespace Jallator.UIWidgets{
	internal interface ITweenValue {
		
		bool ValidTarget();
		
		void TweenValue(float floatPercentage);
		
		void OnFinish();
		
		bool ignoreTimeScale{get;}
		
		float duration{get;}
	}
}
