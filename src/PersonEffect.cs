/*
 * Effect type that only adds a serialized Animation to BaseEffect.
 */
using UnityEngine;

public class PersonEffect : BaseEffect {
	[SerializeField]
	private Animation ani;
	
	
}
