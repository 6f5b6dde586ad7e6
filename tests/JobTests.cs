/*
 * Runs each scenario on a newly built Level. The constructor wipes PlayerPrefs, routes console
 * output into a StringWriter so logged lines can be counted, and builds the scene. Each test then
 * sends messages to components, advances frames with Wait, and asserts on fields, texts, active
 * states and saved prefs. With parallel runs off, tests never overlap on the host's static scene,
 * timers and key state, or on the single PlayerPrefs file. Several tests build a second Level
 * mid-test to check what the saved prefs carry into the next scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of shared/JOBS.md, through the example level, then the rules they rest on.</summary>
public class JobTests
{
	Level level;
	readonly StringWriter log = new StringWriter();

	public JobTests()
	{
		// Deleting first gives every test a first start, with no saved countdown and zero cash.
		// Job8 relies on this when it expects exactly 100.
		PlayerPrefs.DeleteAll();
		// Set before the Level is built, so every Debug.Log line lands in the log.
		Console.SetOut(log);
		level = new Level();
	}

	static void Send(Component target, string method, object value = null)
	{
		target.gameObject.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	int Logged(string text)
	{
		// Counts literal, non-overlapping matches in everything logged since the test began.
		return Regex.Matches(log.ToString(), Regex.Escape(text)).Count;
	}

	Text Panel(string name)
	{
		return level.FreeCash.Panels.First(p => p.panel.name == name).TitleMsg;
	}

	static void SaveCountdown(float left, double secondsAway)
	{
		PlayerPrefs.SetFloat("RewardTimer", left);
		// Saves a countdown with left seconds remaining, as if written secondsAway ago. The time
		// is stored as a DateTime.ToBinary string.
		PlayerPrefs.SetString("LastGameTime", DateTime.Now.AddSeconds(-secondsAway).ToBinary().ToString());
	}

	[Fact]
	public void Job1_BomberBlowsUpAtDestinationAndKillsThePlayer()
	{
		// 29.5 s is exactly the bomber's 59-unit drive at speed 2.
		level.Wait(29.5f);
		Assert.True(level.Bomber.GetComponent<ExplosiveObject>().detonated);
		Assert.False(level.Enemy.GetComponent<NavMeshAgent>().enabled);
		Assert.Equal(0.75f * 1000 / 300, level.Enemy.GetComponent<Rigidbody>().velocity.y, 3);
		Assert.True(level.PatrolCar.dead);
		Assert.Equal("Car Blast", level.GamePlay.PopUpTitle.text);
		Assert.False(level.GamePlay.GameOverPanel.activeSelf);
		// The game-over panel appears only after one more second.
		level.Wait(1);
		Assert.True(level.GamePlay.GameOverPanel.activeSelf);
	}

	[Fact]
	public void Job2_ShootingTheBomberKillsItOnce()
	{
		Send(level.Bomber, "damageHit", 20);
		Assert.Equal(0.6f, level.Bomber.HealthBar.fillAmount, 3);
		Send(level.Bomber, "damageHit", 30);
		Assert.Equal(0, level.Bomber.HealthBar.fillAmount);
		Send(level.Bomber, "damageHit", 30);
		Assert.Equal(1, level.Game.enemiesKilled);
		Assert.True(level.Bomber.GetComponent<ExplosiveObject>().detonated);
		// 1.1 s leaves room for the bomber's delayed removal. The bool test is false once the
		// object is destroyed.
		level.Wait(1.1f);
		Assert.False(level.Bomber);
	}

	[Fact]
	public void Job3_PatrolCarDrivesItsPathAndStopsAfterTheLast()
	{
		Send(level.PatrolCar, "MoveCar");
		// The path's three legs total 30 units, which take 6 s at speed 5, so 8 s reaches the last
		// point with time to spare.
		level.Wait(8);
		Assert.Equal(4, Logged("next"));
		Vector3 end = level.PatrolCar.transform.position;
		Assert.True(Vector3.Distance(end, level.PatrolCar.path.waypoints[3].position) < 1);
		// Two more seconds with no motion show that the car stays at the end.
		level.Wait(2);
		Assert.Equal(end, level.PatrolCar.transform.position);
	}

	[Fact]
	public void Job4_HitsBlowUpThePatrolCarOnce()
	{
		// Five frames let Start run before the hits.
		level.Wait(0.1f);
		Send(level.PatrolCar, "damageHit", 10);
		Assert.Equal("Grenade", level.GamePlay.PopUpTitle.text);
		Send(level.PatrolCar, "damageHit", 40);
		Send(level.PatrolCar, "damageHit", 40);
		Assert.Equal(1, level.Game.enemiesKilled);
		AssertPatrolCarBlownUp();
	}

	/// <summary>The blow-up of jobs 4 and 5: agent off, particle made, thrown up, removed 2 s later.</summary>
	void AssertPatrolCarBlownUp()
	{
		Assert.False(level.PatrolCar.GetComponent<NavMeshAgent>().enabled);
		Assert.NotNull(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.name == "DestroyParticle(Clone)"));
		Assert.Equal(2, level.PatrolCar.GetComponent<Rigidbody>().velocity.y, 3);
		level.Wait(2.1f);
		Assert.False(level.PatrolCar);
	}

	[Fact]
	public void GrenadeHintOnlyForExactlyTenInTheIntroLevel()
	{
		Send(level.PatrolCar, "damageHit", 5);
		level.PatrolCar.levelType = CarMoveAndDestory.LevelType.Sniper;
		// The first hit is not 10, and the second comes in a Sniper level, so neither may show the
		// hint.
		Send(level.PatrolCar, "damageHit", 10);
		Assert.False(level.GamePlay.PopUp.activeSelf);
	}

	[Fact]
	public void Job5_RightControlBlowsUpThePatrolCar()
	{
		// A pressed key counts only in the next frame, so a single 0.02 s frame is enough.
		Host.PressKey(KeyCode.RightControl);
		level.Wait(0.02f);
		AssertPatrolCarBlownUp();
	}

	[Fact]
	public void Job6_CarReachingGameOverTriggerKillsThePlayer()
	{
		Send(level.RaidCar, "MoveCar");
		// At speed 5 the car covers the 15 units to the trigger at (30, 15) within 3 s. Contact
		// starts when the centres are less than 1 apart.
		level.Wait(3);
		Assert.False(level.RaidCar.GetComponent<NavMeshAgent>().enabled);
		Assert.NotNull(level.RaidCar.GetComponent<Rigidbody>());
		Assert.False(level.GamePlay.GameOverPanel.activeSelf);
		level.Wait(2);
		Assert.True(level.GamePlay.GameOverPanel.activeSelf);
	}

	[Fact]
	public void Job7_FreeCashPanelOpensReadyOnFirstStart()
	{
		level.Wait(2);
		Assert.Equal("Free Cash", Panel("MainPanel").text);
		Assert.Equal("Collect!\n100 Cash", level.FreeCash.FreeCashTimeTxt.text);
		Assert.True(PlayerPrefs.HasKey("RewardTimer") && PlayerPrefs.HasKey("LastGameTime"));
	}

	[Fact]
	public void CountdownResumesFromSavedPrefsLessTheTimeAway()
	{
		// 1800 s left, saved 600 s ago, leaves 1200 s. After 0.1 s that is about 1199.9 s, which
		// is 19 min and just under 60 s.
		SaveCountdown(1800, 600);
		level.Wait(0.1f);
		Assert.StartsWith("Collect In:\n00h 19m 5", level.FreeCash.FreeCashTimeTxt.text);
		// Away for 2000 s, longer than the 1800 s left, so the next scene finds the countdown
		// over.
		SaveCountdown(1800, 2000);
		level = new Level();
		level.Wait(0.1f);
		Assert.Equal("Collect!\n100 Cash", level.FreeCash.FreeCashTimeTxt.text);
	}

	[Fact]
	public void Job8_CollectTimerRewardWithAChangedSetting()
	{
		SaveCountdown(0, 5000);
		// Set before the first frame, so Start already sees 90000 s, which is 25 h.
		level.FreeCash.TimeInSecondsToRewardAfter = 90000;
		level.Wait(0.1f);
		Send(level.FreeCash, "CollectTimerReward");
		Assert.Equal(100, PlayerPrefs.GetInt("Cash"));
		Assert.Equal(90000, PlayerPrefs.GetFloat("RewardTimer"));
		level.Wait(16);
		Assert.StartsWith("Collect In:\n24h 59m", level.FreeCash.FreeCashTimeTxt.text);
		Assert.EndsWith("Come back in: \n 25h 00m 00s", Panel("TimerRewardPanel_No_Timer").text);
		// A second collect while the countdown runs pays nothing.
		Send(level.FreeCash, "CollectTimerReward");
		Assert.Equal(100, PlayerPrefs.GetInt("Cash"));
		Assert.True(Panel("TimerRewardPanel_timer_running").gameObject.activeSelf);
		Assert.False(Panel("TimerRewardPanel_No_Timer").gameObject.activeSelf);
		level = new Level();
		level.Wait(0.1f);
		Assert.StartsWith("Collect In:\n24h 59m", level.FreeCash.FreeCashTimeTxt.text);
	}

	[Fact]
	public void Job9_SubPanelsKeepMainPanelAndClosingSavesTheCountdown()
	{
		level.Wait(0.1f);
		Send(level.FreeCash, "CollectTimerReward");
		Send(level.FreeCash, "OpenPanel", "VideoCashPanel");
		level.Wait(6);
		Assert.Equal("Watch video to earn \n100 Cash", Panel("VideoCashPanel").text);
		Assert.True(Panel("MainPanel").gameObject.activeSelf);
		Assert.False(Panel("TimerRewardPanel_No_Timer").gameObject.activeSelf);
		Send(level.FreeCash, "ClosePanel", "MainPanel");
		level.Wait(0.1f);
		Assert.False(level.FreeCash);
		// The range allows for the roughly 6 s that passed since the collect started the
		// countdown.
		Assert.InRange(PlayerPrefs.GetFloat("RewardTimer"), 1790, 1795);
		level = new Level();
		level.Wait(0.1f);
		// A countdown near 1793 s reads 29 min and 53 s in the new scene.
		Assert.StartsWith("Collect In:\n00h 29m 5", level.FreeCash.FreeCashTimeTxt.text);
	}

	[Fact]
	public void Job10_RewardedVideoIsShown()
	{
		Send(level.FreeCash, "VideoRewards");
		Assert.Equal(1, Logged("Rewarded video shown"));
	}

	[Fact]
	public void Job11_HostageCallsForHelpOnceUntilFire()
	{
		// Set before the first frame, so the weapon reads as firing from the start.
		level.Weapon.shooting = true;
		level.Wait(1);
		Assert.True(level.Enemy.GetComponent<Animator>().GetBool("isSniper"));
		Assert.Equal(1, Logged("Hostage plays Help"));
		Assert.True(level.Hostage.GetComponent<AudioSource>().isPlaying);
		level.Wait(9.5f);
		Assert.False(level.Hostage.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void FireLeavesTheCallPlayingWhenTheHostageHasCharacterDamage()
	{
		level.Hostage.checkdamage = level.Hostage.gameObject.AddComponent<CharacterDamage>();
		level.Weapon.shooting = true;
		level.Wait(10.5f);
		Assert.True(level.Hostage.GetComponent<AudioSource>().isPlaying);
	}

	/// <summary>
	/// Each entry point runs as its own case.
	/// </summary>
	[Theory]
	[InlineData("ApplyDamage")]
	[InlineData("HostageDeath")]
	public void Job12_HostageDiesAndPlaysTheDeathClipOnce(string call)
	{
		level.Wait(0.1f);
		Send(level.Hostage, call);
		level.Wait(2);
		Assert.True(level.Hostage.AnimatorComponent.GetBool("Death"));
		Assert.False(level.Hostage.agent.enabled);
		Assert.Equal(1, Logged("Hostage plays Death"));
	}

	[Fact]
	public void Job13_RunHostagePatrolsBackAndForth()
	{
		Assert.Equal(new[] { "Point1", "Point2", "Point3", "Point2", "Point1", "Point2" }, Targets(() => level.Hostage.curWayPoint).Take(6));
	}

	/// <summary>The waypoints the hostage heads for in turn over the next 10 s.</summary>
	List<string> Targets(Func<Transform> target)
	{
		List<string> targets = new List<string>();
		// 500 frames of 0.02 s cover 10 s. A name is added only when the target changes, and null
		// stands for no live target.
		for (int i = 0; i < 500; i++)
		{
			level.Wait(0.02f);
			string name = target() ? target().gameObject.name : null;
			if (targets.LastOrDefault() != name)
			{
				targets.Add(name);
			}
		}
		return targets;
	}

	[Fact]
	public void AttackedRunHostageTurnsToItsOwnShorterAttackRoute()
	{
		// Attacked on the way back from Point3 to Point2.
		level.Wait(4.5f);
		Assert.Equal("Point2", level.Hostage.curWayPoint.gameObject.name);
		// Made with plain constructors, so these root objects are active at once, unlike the roots
		// Level.Make creates, which start inactive.
		Transform attack1 = new GameObject("Attack1").transform, attack2 = new GameObject("Attack2").transform;
		attack1.position = new Vector3(-14, 0, 0);
		attack2.position = new Vector3(-14, 0, 4);
		level.Hostage.AttackWaypoint = new GameObject("AttackWaypoints").AddComponent<WaypointGroup>();
		level.Hostage.AttackWaypoint.wayPoints = new List<Transform> { attack1, attack2 };
		level.Hostage.isAttacked = true;
		Assert.Equal(new[] { "Attack1", "Attack2", "Attack1", "Attack2" }, Targets(() => level.Hostage.curWayPointAttack).Take(4));
		// An x below -13 shows that the hostage has moved toward the attack route at x = -14.
		Assert.True(level.Hostage.transform.position.x < -13);
	}

	[Fact]
	public void RunHostageStaysAtASingleWaypoint()
	{
		// Leaves Point1 as the only waypoint.
		level.Hostage.Patrolwaypoint.wayPoints.RemoveRange(1, 2);
		level.Wait(3);
		Assert.True(Vector3.Distance(level.Hostage.transform.position, level.Hostage.curWayPoint.position) < 1);
	}

	[Fact]
	public void Job14_RagdollLosesItsColliderThenGoes()
	{
		level.Wait(1.1f);
		Assert.Null(level.Ragdoll.GetComponent<BoxCollider>());
		Assert.True(level.Ragdoll);
		level.Wait(4);
		Assert.False(level.Ragdoll);
	}

	[Fact]
	public void BlastSparesAgentsOffTheLayerMaskOrOutsideTheRadius()
	{
		// Layer 0 gives 1 << 0 = 1, which shares no bit with the mask 256, so the blast must pass
		// over the enemy. The raid car at (30, 0) lies about 20 units from where the bomber stops.
		level.Enemy.layer = 0;
		level.Wait(29.5f);
		Assert.True(level.PatrolCar.dead);
		Assert.True(level.Enemy.GetComponent<NavMeshAgent>().enabled);
		Assert.True(level.RaidCar.GetComponent<NavMeshAgent>().enabled);
		Assert.Null(level.RaidCar.GetComponent<Rigidbody>());
	}
}
