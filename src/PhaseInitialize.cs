/*
 * Phase with empty init, enter and leave hooks.
 */
using UnityEngine;

public class PhaseInitialize : PhaseBase {
	#region PhaseBase Members
	override public void OnInit() {
	}
	
	override public void OnEnter() {
	}
	
	override public void OnLeave() {
	}
	#endregion
}
