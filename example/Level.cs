// The example level: builds one level from the game's scripts, joined as a scene would join them,
// then plays the host's part on the player's actions read from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the whole scene in its constructor and keeps the scripts that tests and input lines work
/// on in public fields. Wait, Command and Look then drive that scene and report on it.
/// </summary>
public class Level
{
	/// <summary>
	/// Length of one frame in seconds, so Wait(1) runs 50 frames.
	/// </summary>
	public const float FrameTime = 0.02f;
	/// <summary>
	/// Every Agent is put on this layer. The bomber's mask, 1 &lt;&lt; 8 = 256, matches only
	/// objects on it.
	/// </summary>
	public const int EnemyLayer = 8;
	public KS_GameController Game;
	public GamePlayController GamePlay;
	public WeaponBehavior Weapon;
	public GameObject Enemy;
	public HostageControll Hostage;
	public CarMoveAndDestory PatrolCar;
	public CarMoveAndDestory RaidCar;
	public CarBlast Bomber;
	public KS_RagdollControl Ragdoll;
	public FreeCashPanel FreeCash;

	public Level()
	{
		// Clears the host's scene, timers and trigger contacts, so a second Level starts empty.
		// PlayerPrefs are not cleared, so saved values carry over into it.
		Host.NewScene();
		GameObject controller = Make("GameController");
		Game = controller.AddComponent<KS_GameController>();
		GamePlay = controller.AddComponent<GamePlayController>();
		controller.AddComponent<GameController>();
		Game.ref_GamePlayController = GamePlay;
		GamePlay.PopUp = Make("PopUp", controller.transform);
		GamePlay.PopUpTitle = Label("PopUpTitle", GamePlay.PopUp.transform);
		GamePlay.PopUpMessage = Label("PopUpMessage", GamePlay.PopUp.transform);
		GamePlay.GameOverPanel = Label("GameOverPanel", controller.transform).gameObject;
		GamePlay.GameOverPanel.GetComponent<Text>().text = "Game Over";
		// Both start hidden, so only ShowMessage and PlayerDead switch them on.
		GamePlay.PopUp.SetActive(false);
		GamePlay.GameOverPanel.SetActive(false);
		// Activating the root wakes each active component beneath it (Awake, then OnEnable). Start
		// runs on the first frame.
		controller.SetActive(true);

		GameObject camera = Make("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject weapon = Make("Weapon", camera.transform);
		Weapon = weapon.AddComponent<WeaponBehavior>();
		weapon.AddComponent<PlayerWeapons>().CurrentWeaponBehaviorComponent = Weapon;
		camera.AddComponent<CameraControl>().weaponObj = weapon;
		camera.SetActive(true);

		// Speed 0 keeps the enemy in place at (13, -3), about 3.2 units from the bomber's
		// destination at (10, -2).
		Enemy = Agent("Enemy", 13, -3, 0);
		Enemy.AddComponent<Animator>();
		Enemy.SetActive(true);

		GameObject group = Make("HostageWaypoints");
		WaypointGroup waypoints = group.AddComponent<WaypointGroup>();
		// Point1 to Point3 sit at x = -10 and z = 0, 4 and 8. The hostage starts 2 units short of
		// Point1.
		waypoints.wayPoints = Points(group.transform, -10, 0, -10, 4, -10, 8);
		group.SetActive(true);
		GameObject hostage = Agent("Hostage", -10, -2, 0);
		Hostage = hostage.AddComponent<HostageControll>();
		Hostage.hostageType = HostageControll.HostageType.Run;
		Hostage.Patrolwaypoint = waypoints;
		Hostage.agent = hostage.GetComponent<NavMeshAgent>();
		Hostage.AnimatorComponent = hostage.AddComponent<Animator>();
		Hostage.EnemyAnimatorComponent = Enemy.GetComponent<Animator>();
		Hostage.WalkSpeed = 4;
		// The clip names show up in the logged lines "Hostage plays Help" and "Hostage plays
		// Death".
		Hostage.Help = new AudioClip { name = "Help" };
		Hostage.Death = new AudioClip { name = "Death" };
		hostage.AddComponent<AudioSource>();
		hostage.SetActive(true);

		// Never activated, so it only serves as the object to copy, and FindObjectsOfType skips
		// it.
		GameObject particle = Make("DestroyParticle");
		// Path (10, 0), (10, 10), (20, 10), (20, 20): three legs of 10 units each, which take 6 s
		// at the car's speed of 5.
		PatrolCar = Car("PatrolCar", particle, 10, 0, 10, 10, 20, 10, 20, 20);
		// The game-over trigger at (30, 15) lies on this car's last leg, 15 units from its start.
		RaidCar = Car("RaidCar", particle, 30, 0, 30, 10, 30, 20);
		GameObject gameOver = Make("GameOverTrigger", null, 30, 15);
		gameOver.tag = "GameOver";
		// With the default radius of 0.5 on both colliders, contact begins when the centres are
		// less than 1 apart.
		gameOver.AddComponent<Collider>().isTrigger = true;
		gameOver.SetActive(true);

		// The drive to (10, -2) is 60 units. Less the stopping distance of 1, that leaves 59,
		// which takes 29.5 s at speed 2.
		GameObject bomber = Make("BomberCar", null, 10, -62);
		NavMeshAgent bomberAgent = bomber.AddComponent<NavMeshAgent>();
		bomberAgent.speed = 2;
		bomberAgent.stoppingDistance = 1;
		bomber.AddComponent<ExplosiveObject>();
		Bomber = bomber.AddComponent<CarBlast>();
		Bomber.destination = Make("BomberDestination", null, 10, -2).transform;
		Bomber.layer = 1 << EnemyLayer;
		Bomber.stoppingDistance = 1;
		Bomber.blastForce = 1000;
		Bomber.HealthBar = Make("HealthBar", bomber.transform).AddComponent<Image>();
		bomber.SetActive(true);

		GameObject ragdoll = Make("Ragdoll", null, -30, 0);
		Ragdoll = ragdoll.AddComponent<KS_RagdollControl>();
		Ragdoll.destroy = true;
		ragdoll.AddComponent<BoxCollider>();
		ragdoll.SetActive(true);

		GameObject canvas = Make("FreeCashPanel");
		FreeCash = canvas.AddComponent<FreeCashPanel>();
		Make("PanelAnimator", canvas.transform).AddComponent<Animator>();
		string[] names = { "MainPanel", "TapjoyPanel", "VideoCashPanel", "TimerRewardPanel_timer_running", "TimerRewardPanel_No_Timer" };
		// Each panel's text sits on its own child of the canvas. The loop below makes that same
		// child the panel, so hiding the panel hides its text.
		FreeCash.Panels = names.Select(n => new FreeCashPanel.PanelSystem { TitleMsg = Label(n, canvas.transform) }).ToArray();
		// The countdown text hangs under MainPanel, the first name.
		FreeCash.FreeCashTimeTxt = Label("FreeCashTime", FreeCash.Panels[0].TitleMsg.transform);
		foreach (FreeCashPanel.PanelSystem ps in FreeCash.Panels)
		{
			ps.panel = ps.TitleMsg.gameObject;
			ps.panel.SetActive(false);
		}
		canvas.SetActive(true);
	}

	/// <summary>A root object is made inactive, so that its fields are set before it starts.</summary>
	static GameObject Make(string name, Transform parent = null, float x = 0, float z = 0)
	{
		GameObject o = new GameObject(name);
		// A child keeps activeSelf true and so follows its parent. Nothing is woken here, because
		// the object has no components yet.
		o.SetActive(parent != null);
		o.transform.parent = parent;
		o.transform.position = new Vector3(x, 0, z);
		return o;
	}

	static Text Label(string name, Transform parent)
	{
		return Make(name, parent).AddComponent<Text>();
	}

	static List<Transform> Points(Transform parent, params float[] xz)
	{
		// Values are taken in x, z pairs: six values give Point1 to Point3, and an odd last value
		// is dropped.
		return Enumerable.Range(0, xz.Length / 2).Select(i => Make("Point" + (i + 1), parent, xz[2 * i], xz[2 * i + 1]).transform).ToList();
	}

	static GameObject Agent(string name, float x, float z, float speed)
	{
		GameObject o = Make(name, null, x, z);
		o.layer = EnemyLayer;
		o.AddComponent<NavMeshAgent>().speed = speed;
		o.AddComponent<Collider>();
		return o;
	}

	static CarMoveAndDestory Car(string name, GameObject particle, params float[] xz)
	{
		GameObject pathObject = Make(name + "Path");
		PathManager path = pathObject.AddComponent<PathManager>();
		path.waypoints = Points(pathObject.transform, xz).ToArray();
		pathObject.SetActive(true);
		GameObject car = Agent(name, xz[0], xz[1], 5);
		CarMoveAndDestory script = car.AddComponent<CarMoveAndDestory>();
		script.path = path;
		script.destoryForce = 600;
		script.destoryParticle = particle;
		// Activated only after path, force and particle are set, so its Awake and OnEnable see
		// them.
		car.SetActive(true);
		return script;
	}

	public void Wait(float seconds)
	{
		// Starting at half a frame keeps rounding from adding a frame: Wait(1) runs at t = 0.01,
		// 0.03 … 0.99, which is 50 frames, and Wait(0.02) runs one.
		for (float t = FrameTime / 2; t < seconds; t += FrameTime)
		{
			Host.Frame(FrameTime);
		}
	}

	/// <summary>The screen: the objects at the root of the scene, then the texts and fills of the active UI.</summary>
	public void Look()
	{
		foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
		{
			Debug.Log(t.gameObject.name + " " + t.position);
		}
		foreach (Text t in Object.FindObjectsOfType<Text>())
		{
			// Line breaks become " | " so each text logs on one line.
			Debug.Log(t.gameObject.name + ": " + t.text.Replace("\n", " | "));
		}
		foreach (Image i in Object.FindObjectsOfType<Image>())
		{
			Debug.Log(i.gameObject.name + " fill " + i.fillAmount);
		}
	}

	/// <summary>One action: wait SECONDS, key NAME, shoot, send OBJECT METHOD [VALUE], look.</summary>
	public void Command(string line)
	{
		// Splits the line into words on spaces and drops empty ones, so a blank line does nothing.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
		{
			return;
		}
		if (w[0] == "wait")
		{
			// The number uses a dot whatever the machine's culture. A wait with no number throws.
			Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
		}
		else if (w[0] == "key")
		{
			// The name must match a KeyCode member, such as RightControl. The key takes effect
			// only in the next frame, so a wait must follow.
			Host.PressKey(Enum.Parse<KeyCode>(w[1]));
		}
		else if (w[0] == "shoot")
		{
			Weapon.shooting = true;
		}
		else if (w[0] == "send")
		{
			object value = null;
			if (w.Length > 3)
			{
				// "send BomberCar damageHit 20" passes the float 20, which the host converts to
				// the method's parameter type. A word that is not a number, such as
				// VideoCashPanel, is passed as a string.
				value = float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : w[3];
			}
			// Targets the first active object with that name. First throws if there is none.
			Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == w[1]).gameObject.SendMessage(w[2], value, SendMessageOptions.DontRequireReceiver);
		}
		else if (w[0] == "look")
		{
			Look();
		}
		else
		{
			Debug.Log("Unknown action: " + line);
		}
	}

	static void Main()
	{
		Level level = new Level();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			level.Command(line);
		}
	}
}
