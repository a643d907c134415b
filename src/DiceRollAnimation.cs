/*
 * Drives a two-die or single-die roll. AnimateRoll or AnimateSingleRoll picks one of three clips
 * at random, never the same one twice in a row, pre-rotates each die so the clip ends on the
 * requested face, and plays the clip on the root Animator. popDice then raises PopDice and moves
 * the dice, plus particles for doubles or a zero roll, under the camera dolly in front of the
 * camera. Three seconds later AnimationComplete puts everything back under the roll models and
 * raises Complete. These calls share the chosen clip index and the roll values and flags set by
 * the last roll.
 */
using System;
using UnityEngine;
using System.Collections;
using Teldelix.Dalvatia;
using static Teldelix.Dalvatia.GameDefines.Audio;
using Teldelix.Dalvatia.Events;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Models;
using Teldelix.Combustion.Utilities;

public class DiceRollAnimation : MonoBehaviour 
{
	
	/// <summary>
	/// Indexed by the same 0 to 2 clip index as animationOutcomes, so at least three clips are
	/// needed.
	/// </summary>
	public AnimationClip[] Dice_Animation;
	
	[SerializeField] GameObject Dice01;
	[SerializeField] GameObject Dice02;

	[SerializeField] Animator dice1Animator;
	[SerializeField] Animator dice2Animator;
	
	[SerializeField] private ParticleSystem _dice01Particles;
	[SerializeField] private ParticleSystem _dice02Particles;
	
	Animator animator;

	/// <summary>
	/// Faces to show at the end: 6 before any roll, and diceRoll2 is forced to 1 when one input of
	/// AnimateRoll is 0.
	/// </summary>
	int diceRoll1 = 6;
	int diceRoll2 = 6;
	
	/// <summary>
	/// Clip index of the last roll. The -1 set in Awake means no roll yet, which also makes popDice
	/// skip moving the dice.
	/// </summary>
	int lastIndex;
	/// <summary>
	/// For each clip index, the value passed as defaultOut to CalculateDiceRotation for Dice01
	/// (column 0) and Dice02 (column 1).
	/// </summary>
	int[,] animationOutcomes;
	
	bool _isSneakySwapper;
	bool _isDoubles;

	private Transform _cameraDolly;

	public event Action Complete;
	public event Action PopDice;

	public Transform CameraDolly 
	{
		get { return _cameraDolly; }
		set { _cameraDolly = value; }
	}
	
	void Awake()
	{
		animator = GetComponent<Animator>();
		lastIndex = -1;
		animationOutcomes = new int[3, 2]{{5, 3},{5, 4},{6, 6}};

		// Particles stay off until popDice enables them for a doubles or zero roll.
		_dice01Particles.enableEmission = false;
		_dice02Particles.enableEmission = false;
	}


	/// <summary>
	/// Runs three seconds after popDice through WaitForAnimationToComplete. Particles go back to
	/// their dice and the dice back to their roll models before Complete is raised, so listeners
	/// see the dice already restored and the next roll starts in the models' local space.
	/// </summary>
	void AnimationComplete()
	{
		_dice02Particles.gameObject.transform.parent = Dice02.transform;
		_dice01Particles.gameObject.transform.parent = Dice01.transform;

		Dice01.transform.parent = transform.FindChild("model_diePhysicsRoll").transform;
		Dice02.transform.parent = transform.FindChild("model_diePhysicsRoll001").transform;
		
		dice2Animator.Play("Wait");
		dice1Animator.Play("Wait");

		
		if (Complete != null)
		{
			Complete();    
		}    
	}
	
	void popDice()
	{
		if (PopDice != null)
		{
			PopDice();
		}
		
		// Started before the dice move, so the three-second wait runs alongside the display set up
		// below.
		StartCoroutine(WaitForAnimationToComplete(3));

		// Zero-roll case: only Dice02's particles are shown, at the right-hand offset (x 0.94)
		// where Dice02 is placed below.
		if (_isSneakySwapper)
		{
			_dice02Particles.gameObject.transform.parent = _cameraDolly.transform;
			
			resetTransform(_dice02Particles.gameObject);
			
			_dice02Particles.gameObject.transform.Translate(0.94f, -0.45f, 4.93f);
					
			_dice02Particles.enableEmission = true;
			_dice02Particles.Play();
		}
		
		// In doubles each particle system gets its own side offset. With inputs (0, 0), which
		// count as both a zero roll and doubles, Dice02's particles are placed twice and end at x
		// -0.94.
		if (_isDoubles)
		{
			_dice01Particles.gameObject.transform.parent = _cameraDolly.transform;
			
			resetTransform(_dice01Particles.gameObject);
			
			_dice01Particles.gameObject.transform.Translate(0.94f, -0.45f, 4.93f);
			
			_dice01Particles.enableEmission = true;
			_dice01Particles.Play();
			
			_dice02Particles.gameObject.transform.parent = _cameraDolly.transform;
			
			resetTransform(_dice02Particles.gameObject);

			_dice02Particles.gameObject.transform.Translate(-0.94f, -0.45f, 4.93f);
			
			
			_dice02Particles.enableEmission = true;
			_dice02Particles.Play();
		}

		// Skipped before the first roll. CameraDolly must be set by now, because the dice are
		// parented to it.
		if (lastIndex >= 0)
		{
			Dice01.transform.parent = _cameraDolly.transform;

			resetTransform(Dice01);
		
			dice2Animator.Play("dice01Animation");
			dice1Animator.Play("dice01Animation");
	
			Dice01.transform.Translate(-0.94f, -0.45f, 5.82f);
			
			// The rotation is measured from face 6 here, since resetTransform left the die at
			// identity rotation under the dolly.
			Dice01.transform.Rotate(CalculateDiceRotation(6, diceRoll1));

			Dice02.transform.parent = _cameraDolly.transform;

			resetTransform(Dice02);
			
			Dice02.transform.Translate(0.94f, -0.45f, 5.82f);
			
			Dice02.transform.Rotate(CalculateDiceRotation(6, diceRoll2));
		}
	}

	/// <summary>
	/// Zeroes local position and rotation and sets unit scale, so a following Translate or Rotate
	/// starts from the new parent's origin.
	/// </summary>
	private void resetTransform(GameObject obj)
	{
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Single-die variant: it hides Dice02 and plays no sound. It keeps _isDoubles and
	/// _isSneakySwapper from the previous AnimateRoll, and popDice still reads them.
	/// </summary>
	public void AnimateSingleRoll(int rollValue)
	{
		Dice02.SetActive(false);
		
		diceRoll1 = rollValue;
		
		Dice01.transform.parent = transform.FindChild("model_diePhysicsRoll").transform;
		dice1Animator.Play("Wait");
		resetTransform(Dice01);

		// pick an animation.
		var pickIndex = UnityEngine.Random.Range(0, 3);
		while (pickIndex == lastIndex) pickIndex = UnityEngine.Random.Range(0, 3);
		// The loop above re-draws Random.Range(0, 3), which gives 0 to 2, until the result differs
		// from the previous clip. With lastIndex at -1 the first draw always stands.
		lastIndex = pickIndex;
		
		// set up the animation so that the die ends facing us.
		Dice01.transform.localEulerAngles = new Vector3(0, 0, 0);
		// Example: clip 0 has outcome 5 for Dice01, so a roll of 3 adds a (0, 0, 270) rotation.
		Dice01.transform.Rotate(CalculateDiceRotation(animationOutcomes[lastIndex, 0], diceRoll1));
		
		animator.Play(Dice_Animation[lastIndex].name);
	}
	
	public void AnimateRoll(int roll01, int roll02)
	{

		// Doubles is judged on the raw inputs, so (0, 0) counts as doubles.
		if (roll01 == roll02)
		{
			_isDoubles = true;
		}
		else
		{
			_isDoubles = false;
		}
		
		// A 0 on either input puts the other value on Dice01 and shows 1 on Dice02, e.g. (0, 4)
		// gives diceRoll1 4 and diceRoll2 1. With (0, 0), diceRoll1 becomes 0, and
		// CalculateDiceRotation returns no rotation for it.
		if (roll01 == 0)
		{
			_isSneakySwapper = true;
			
			diceRoll2 = 1;
			diceRoll1 = roll02;
		}
		else if (roll02 == 0)
		{
			_isSneakySwapper = true;
			
			diceRoll2 = 1;
			diceRoll1 = roll01;
		}
		else
		{
			_isSneakySwapper = false;
			
			diceRoll1 = roll01;
			diceRoll2 = roll02;
		}
		
		Dice01.transform.parent = transform.FindChild("model_diePhysicsRoll").transform;
		Dice02.transform.parent = transform.FindChild("model_diePhysicsRoll001").transform;
		
		dice2Animator.Play("Wait");
		dice1Animator.Play("Wait");

		// Dice are reset before the per-clip rotation so the rotation is applied from identity.
		resetTransform(Dice01);
		resetTransform(Dice02);

		// pick an animation.
		var pickIndex = UnityEngine.Random.Range(0, 3);
		while (pickIndex == lastIndex) pickIndex = UnityEngine.Random.Range(0, 3);
		lastIndex = pickIndex;
		
		// set up the animation so that he die ends facing us.
		Dice01.transform.localEulerAngles = new Vector3(0, 0, 0);
		Dice01.transform.Rotate(CalculateDiceRotation(animationOutcomes[lastIndex, 0], diceRoll1));

		Dice02.transform.localEulerAngles = new Vector3(0, 0, 0);
		Dice02.transform.Rotate(CalculateDiceRotation(animationOutcomes[lastIndex, 1], diceRoll2));

		// Sound per clip: index 0 plays RollDice_2, 1 plays RollDice_1 and 2 plays RollDice_3.
		switch (pickIndex)
		{
			case 0:
				Teldelix.Dalvatia.GameController.Instance.AudioManager.Play(GameplaySfx.RollDice_2, Channels.GameplaySfxChannel, false, 1f);
				break;
			case 1:
				Teldelix.Dalvatia.GameController.Instance.AudioManager.Play(GameplaySfx.RollDice_1, Channels.GameplaySfxChannel, false, 1f);
				break;
			default:
				Teldelix.Dalvatia.GameController.Instance.AudioManager.Play(GameplaySfx.RollDice_3, Channels.GameplaySfxChannel, false, 1f);
				break;
		}
		
		animator.Play(Dice_Animation[lastIndex].name);
	}
	
	/// <summary>
	/// Looks up Euler angles that turn a die from showing defaultOut to showing desiredOut. Only
	/// defaultOut 3 to 6 have tables. Any other defaultOut, a desiredOut equal to defaultOut, or a
	/// desiredOut not in the table returns (0, 0, 0). Example: defaultOut 5 with desiredOut 6
	/// returns (90, 0, 0).
	/// </summary>
	Vector3 CalculateDiceRotation(int defaultOut, int desiredOut)
	{
		var toReturn = new Vector3(0, 0, 0);
		// kinda cheating, but it's better then not seeing the appropriate side of the dice after the roll
		switch (defaultOut)
		{
			case 6:
					switch (desiredOut) 
					{
						case 1:
							toReturn = new Vector3(180, 0);
							break;
						case 2:
							toReturn = new Vector3(90, 0);
							break;
						case 3:
							toReturn = new Vector3(0, 270);
							break;
						case 4:
							toReturn = new Vector3(0, 90, 0);
							break;
						case 5:
							toReturn = new Vector3(270, 0);
							break;
					}
				break;
			case 5:
				switch (desiredOut) 
				{
					case 1:
						toReturn = new Vector3(270, 0, 0);
						break;
					case 2:
						toReturn = new Vector3(180, 0, 0);
						break;
					case 3:
						toReturn = new Vector3(0, 0, 270);
						break;
					case 4:
						toReturn = new Vector3(0, 0, 90);
						break;
					case 5:
						break;
					case 6:
						toReturn = new Vector3(90, 0, 0);
						break;
				}
				break;
			case 4:
				switch (desiredOut) 
				{
					case 1:
						toReturn = new Vector3(0, 90, 0);
						break;
					case 2:
						toReturn = new Vector3(0, 0, 90);
						break;
					case 3:
						toReturn = new Vector3(0, 180, 0);
						break;
					case 4:
						break;
					case 5:
						toReturn = new Vector3(0, 0, 270);
						break;
					case 6:
						toReturn = new Vector3(0, 270, 0);
						break;
				}
				break;
			case 3:
				switch (desiredOut) 
				{
					case 1:
						toReturn = new Vector3(0, 270, 0);
						break;
					case 2:
						toReturn = new Vector3(0, 0, 270);
						break;
					case 3:
						break;
					case 4:
						toReturn = new Vector3(0, 180, 0);
						break;
					case 5:
						toReturn = new Vector3(0, 0, 90);
						break;
					case 6:
						toReturn = new Vector3(0, 90, 0);
						break;
				}
				break;
		}
		return toReturn;
	}
	
	/// <summary>
	/// Waits delay seconds of scaled game time, then calls AnimationComplete. The coroutine stops
	/// if this GameObject is deactivated first.
	/// </summary>
	private IEnumerator WaitForAnimationToComplete(float delay)
	{
		yield return new WaitForSeconds(delay);
		AnimationComplete();
	}
}
