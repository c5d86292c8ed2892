/*
 * Holds spring, limit and break values for one hinge joint and writes them to it when Apply runs.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CrashSettingsHingeJoint : CrashSettings {
	public float BreakForce = Mathf.Infinity;

	public float BreakTorque = Mathf.Infinity;

	//Hinge Joint Spring
	public bool UseSpring;

	public float Spring;

	public float Damper;

	public float TargetPosition;

	//Hinge Joint Limit
	public bool UseLimits;

	public float Min;

	public float Max;

	HingeJoint hingeJoint;


	// Use this for initialization
	void Start () 
	{

		// Settings components are paired with hinge joints by order. The second one of these on an
		// object takes the second HingeJoint. If there are fewer joints than settings, the field
		// is left unassigned.
		CrashSettingsHingeJoint[] crashSettings = GetComponents<CrashSettingsHingeJoint>();
		HingeJoint[] joints = GetComponents<HingeJoint>();

		int index = 0;
		foreach(CrashSettingsHingeJoint setting in crashSettings)
		{
			if (setting == this && joints.Length > index) 
			{
				hingeJoint = joints [index];
				
			}
			index++;
		}

	}

	/// <summary>
	/// Apply depends on Start having already picked the joint.
	/// </summary>
	public override void Apply()
	{
		hingeJoint.useSpring = UseSpring;
		// Whole spring and limit structs are replaced, so every field is rewritten even when
		// UseSpring or UseLimits is false.
		hingeJoint.spring = new JointSpring { spring = Spring, damper = Damper, targetPosition = TargetPosition };
		hingeJoint.useLimits = UseLimits;
		hingeJoint.limits = new JointLimits { min = Min,max = Max };
		hingeJoint.breakForce = BreakForce;
		hingeJoint.breakTorque = BreakTorque;
	}

	void OnJointBreak(float breakForce)
	{

		// When a joint on this object breaks, the settings component removes itself.
		Destroy (this);
	}
}
