/*
 * Runs a free-reward panel whose timer reward can be collected once every
 * TimeInSecondsToRewardAfter seconds, with the wait kept across launches through PlayerPrefs.
 * Start rebuilds the remaining time from the saved RewardTimer minus the real seconds since the
 * saved LastGameTime. Update counts it down each frame and sets canCollectReward at zero.
 * CollectTimerReward pays cash or gold through GameController and resets both saved values.
 * OpenPanel and ClosePanel show and hide the PanelSystem entries by GameObject name and type a
 * title into the opened one letter by letter; closing the main panel saves a running timer and
 * destroys this object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FreeCashPanel : MonoBehaviour {

	private Animator anim;
	public enum rewards
	{
		Cash,
		Gold
	}
	public float TimeInSecondsToRewardAfter=1800;
	public rewards RewardType;
	public int TimerReward=100;
	public Text FreeCashTimeTxt;
	public enum tapjoycontents
	{
		Offerwall,
		Video,
		Interstitial
	}
	public tapjoycontents tapjoytype;
	public enum videos
	{
		UnityRewardVideo,
		HeyzappRewardVideo,
		Random
	}
	public videos VideoType;
	public int videoReward=100;
	private float rewardTime;
	public DateTime CurrentTime;
	public DateTime PreviousTime;



	private DateTime OldDate;
	private DateTime currentDate;

	private TimeSpan Difference;

	private bool canCollectReward;



	/// <summary>
	/// One switchable panel and its title; typeMessage clears the title and appends one character
	/// every msgSpeed seconds, so a 10-character title takes 2 seconds at 0.2.
	/// </summary>
	[System.Serializable]
	public class PanelSystem
	{
		public GameObject panel;
		public Text TitleMsg;
		public float msgSpeed=0.2f;
		public void Enable()
		{
			panel.SetActive(true);
		}
		public void Disable()
		{
			panel.SetActive(false);
		}
		public IEnumerator typeMessage(string message)
		{
			TitleMsg.text=string.Empty;
			foreach(char c in message)
			{
				yield return new WaitForSeconds(msgSpeed);
				TitleMsg.text+=c;
			}
		}
	}
	public PanelSystem[] Panels;
	public void TapJoyRewards()
	{

	}

	/// <summary>
	/// Shows a Unity Ads rewarded video only when one is available; no reward is granted here.
	/// </summary>
	public void VideoRewards()
	{
		if(IntegrationManager.Instance.hasUnityAds_RewardedVideo())
		{
			IntegrationManager.Instance.ShowUnityAds_RewardedVideo();
		}
	}
	public void CollectTimerReward()
	{
		if(canCollectReward)
		{
			if(RewardType==rewards.Cash)
			{
				GameController gc=FindObjectOfType<GameController>();
				gc.UpdateCash(TimerReward);
			}
			else if(RewardType==rewards.Gold)
			{
				GameController gc=FindObjectOfType<GameController>();
				gc.UpdateGold(TimerReward);
			}
			canCollectReward=false;
			// Restarts the cooldown: the full wait and the current time are saved, so a later
			// Start subtracts the time elapsed since now.
			PlayerPrefs.SetFloat("RewardTimer",TimeInSecondsToRewardAfter);
			PlayerPrefs.SetString("LastGameTime",DateTime.Now.ToBinary().ToString());
			
			// Reading back the value just saved makes Update count down from the full wait.
			rewardTime=PlayerPrefs.GetFloat("RewardTimer");

			
			
			OpenPanel("TimerRewardPanel_No_Timer");
		}
		else
		{
			OpenPanel("TimerRewardPanel_timer_running");
		}
	}
	// Use this for initialization
	void Start () {
		if(GetComponentInChildren<Animator>())
		{
			anim = GetComponentInChildren<Animator>();
		}
		// A missing RewardTimer key is treated as the first run, so the reward is available at
		// once.
		if(!PlayerPrefs.HasKey("RewardTimer"))
		{
			
			PlayerPrefs.SetFloat("RewardTimer",0);
			canCollectReward=true;
			rewardTime=0;
			FreeCashTimeTxt.text="Collect!\n"+TimerReward.ToString()+" "+RewardType.ToString();
		}
		else
		{
			currentDate=DateTime.Now;
			// LastGameTime holds DateTime.ToBinary as a string, which FromBinary turns back into a
			// date.
			DateTime oldDate = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LastGameTime")));
			
			
			Difference = currentDate.Subtract(oldDate);
			
			
			// Example: a saved 1800 with 600 seconds elapsed leaves 1200; after 2000 seconds the
			// result is negative, so the reward becomes collectable and the time is clamped to 0.
			rewardTime=PlayerPrefs.GetFloat("RewardTimer")-Convert.ToSingle(Difference.TotalSeconds);
			
			


			if(rewardTime>0)
			{
				canCollectReward=false;
			}
			else
			{
				canCollectReward=true;
				rewardTime=0;
				FreeCashTimeTxt.text="Collect!\n"+TimerReward.ToString()+" "+RewardType.ToString();
			}
		}
		// Written only on first run; later saves happen on collecting and in ClosePanel while the
		// timer is still running.
		if(!PlayerPrefs.HasKey("LastGameTime"))
		{
			PlayerPrefs.SetString("LastGameTime",DateTime.Now.ToBinary().ToString());
			
		}
		
		print("================================================================");
		print("reward time : "+rewardTime);
		print("Last game time : "+PlayerPrefs.GetString("LastGameTime"));
		print("Difference : "+Convert.ToSingle(Difference.TotalSeconds));
		print("Reward Time Pref : "+PlayerPrefs.GetFloat("RewardTimer"));
		print("================================================================");

		OpenPanel("MainPanel");
	}
	// Update is called once per frame
	void Update () {
		if(!canCollectReward)
		{
			if(rewardTime>0)
			{
				rewardTime-=Time.deltaTime;
				TimeSpan ts=TimeSpan.FromSeconds(rewardTime);
				// Hours come from TotalHours so waits of a day or more still show in full; 1200
				// seconds prints 00h 20m 00s.
				FreeCashTimeTxt.text="Collect In:\n"+string.Format("{0:D2}h {1:D2}m {2:D2}s", (int)ts.TotalHours,ts.Minutes,ts.Seconds);
			}
			else
			{
				rewardTime=0;
				FreeCashTimeTxt.text="Collect!\n"+TimerReward+" "+RewardType.ToString();
				canCollectReward=true;
			}
		}

		
	}

	string tempMsg="";
	public void OpenPanel(string name)
	{
		tempMsg=string.Empty;
		// The named panel is enabled with its title, and each other panel except MainPanel is
		// disabled, so MainPanel stays open behind any sub-panel.
		foreach(PanelSystem ps in Panels)
		{
			if(ps.panel.name.Equals(name))
			{
				ps.Enable();
				if(name.Equals("TapjoyPanel"))
				{
					tempMsg="Complete offers to earn \n Free Cash";
				}
				else if(name.Equals("VideoCashPanel"))
				{
					tempMsg="Watch video to earn \n"+videoReward+" "+RewardType.ToString();
				}
				else if(name.Equals("TimerRewardPanel_timer_running"))
				{
					// This title copies the countdown text as it stands when the panel opens and
					// does not follow it afterwards.
					tempMsg="Earn "+TimerReward.ToString()+" "+RewardType.ToString()+" FREE! \n"+FreeCashTimeTxt.text+"\n \n Watch Video or Complete offer to earn more Cash";
				}
				else if(name.Equals("TimerRewardPanel_No_Timer"))
				{
					TimeSpan ts=TimeSpan.FromSeconds(TimeInSecondsToRewardAfter);
					tempMsg="Congratulations!\n You have earned "+TimerReward.ToString()+" "+RewardType.ToString()+"\nCome back in: \n "+string.Format("{0:D2}h {1:D2}m {2:D2}s", (int)ts.TotalHours,ts.Minutes,ts.Seconds);
				}
				else if(name.Equals("MainPanel"))
				{
					tempMsg="Free Cash";
				}
				setTitleMessage(ps,tempMsg);
			}
			else if(!ps.panel.name.Equals("MainPanel"))
			{
				ps.Disable();
			}
		}
	}
	public void ClosePanel(string name)
	{
		foreach(PanelSystem ps in Panels)
		{
			if(ps.panel.name.Equals(name))
			{
				ps.Disable();
				// StopAllCoroutines also halts any title still being typed.
				StopAllCoroutines();
				if(name.Equals("MainPanel"))
				{
					if(anim!=null)
					{
						anim.SetTrigger("In");
					}
					// Saving the remaining time together with the current time lets the next
					// launch resume the countdown.
					if(!canCollectReward)
					{
						PlayerPrefs.SetString("LastGameTime",DateTime.Now.ToBinary().ToString());
						PlayerPrefs.SetFloat("RewardTimer",rewardTime);
					}
					Destroy(gameObject);
				}
			}
		}
	}

	private void setTitleMessage(PanelSystem CurrentPanel, string TitleMessage)
	{
		StartCoroutine(CurrentPanel.typeMessage(TitleMessage));
	}
}
