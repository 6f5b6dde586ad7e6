/*
 * Holds sixteen float constants, valued 0 through 15 in order, each naming an animation state:
 * locomotion, a blast death, punches and kicks, hostage poses, a pilot seat and rifle stances.
 */
using UnityEngine;

public class AnimationsIndex  {
	public const float idle=0;
	public const float walk=1;
	public const float run=2;
	public const float crouch=3;
	public const float blastDie=4;
	public const float punchLeft=5;
	public const float punchRight=6;
	public const float kickLeft=7;
	public const float kickRight=8;
	public const float idleHostage=9;
	public const float hostageDown=10;
	public const float hostageSit=11;
	public const float hostageDeath=12;
	public const float rifleAim=13;
	public const float pilotSitIdle=14;
	public const float rifleIdle=15;
}
