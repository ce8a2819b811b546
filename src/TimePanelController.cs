/*
 * Keeps the per-turn countdown. A background thread lowers the remaining time in 0.5 s steps and
 * sends a loss over the websocket when it reaches zero. Update moves a smoothed copy every frame
 * to draw the bar and the seconds. GameController calls SetTime, startTimer, StopTimer and
 * AddBonusTime as turns and server events arrive.
 */
using UnityEngine;
using MySpace.Model;
using System;
using System.Threading;
using MySpace.GameController;

public class TimePanelController : MonoBehaviour {
	
	MainModel mainModel = MainModel.GetMainModelInstance();
	TimePanelViewPresenter TimePanelView;

	private double timerValue;
	private double currentTimeValue;
	private double tmpTime;
	private Thread t;
	private bool isThreadStarted;
	public bool isRunning;
	
	void Start () {
		InitViewComponents();

		SetTime(this.mainModel.myWebSocket.actionTime);
		StopTimer();

		t = new Thread(TimeCalculate);
	}

	private void InitViewComponents() {
		this.TimePanelView = this.gameObject.GetComponent<TimePanelViewPresenter>();
	}

	private void TimeCalculate() {
		MyWebSocket webSocket = this.mainModel.myWebSocket;
		while (this.isThreadStarted) {
			if (isRunning) {
				// Takes off 0.5 s, then sleeps 500 ms, so the value falls about one second per
				// second. At zero the loss is sent and counting stops.
				currentTimeValue = currentTimeValue - 0.5;

				Thread.Sleep(500);

				if (currentTimeValue <= 0) {
					webSocket.SendLose();
					isRunning = false;
				}

				if (currentTimeValue > timerValue) {
					currentTimeValue = timerValue;
				    tmpTime = currentTimeValue;
				}
			}
		}
	}

	public void SetTime(float timerValue) {
		// The turn length arrives in milliseconds, so 30000 becomes 30 s. Remaining time above it
		// is cut down to it.
		this.timerValue = timerValue/1000;

		if (currentTimeValue > this.timerValue) {
			currentTimeValue = this.timerValue;
			tmpTime = currentTimeValue;
		}
	}

	public void startTimer() {
		if (isThreadStarted != true) {
			// A thread that has already run cannot be started again, so the old loop is joined and
			// replaced.
			if (t.ThreadState != ThreadState.Unstarted) {
				t.Join();
				t = new Thread(TimeCalculate);
			}
			this.isThreadStarted = true;
			t.Start();
		}
		this.isRunning = true;
		// The websocket ping, given in milliseconds, is taken off the remaining time.
		currentTimeValue = currentTimeValue - Math.Abs(this.mainModel.myWebSocket.ping)/1000;
		this.tmpTime = currentTimeValue;
		return;
	}

	public void StopTimer() {
		this.isRunning = false;
		TimePanelView.SetTimerText(Convert.ToInt32(timerValue));
		this.currentTimeValue = this.timerValue;
		this.tmpTime = this.timerValue;
		TimePanelView.SetTimeBarFill(1);
		Debug.Log("Stop timer");
	}



	void Update () {
		if (isRunning) {
				
			this.tmpTime = this.tmpTime - Time.deltaTime;

			// The smoothed value snaps back when it drifts more than 1 s from the thread's value.
			if (System.Math.Abs(tmpTime - currentTimeValue) > 1) {
				this.tmpTime = this.currentTimeValue;
			}

			TimePanelView.SetTimeBarFill((float)(this.tmpTime/this.timerValue));
			this.TimePanelView.SetTimerText(Convert.ToInt32(this.timerValue * (this.tmpTime/this.timerValue)));
		}

	}

	public void AddBonusTime(int time) {
		// The bonus comes in milliseconds, and the result is capped at the turn length. For
		// example, with a 20 s turn and 12 s left, 5000 gives 17 s and 10000 gives 20 s.
		if (currentTimeValue + time/1000 < timerValue) {
			this.currentTimeValue += time / 1000.0;
		} else {
			currentTimeValue = timerValue;
		}

		if (currentTimeValue > timerValue) {
			this.currentTimeValue = this.timerValue;
		}

		tmpTime = currentTimeValue;

	}

	public void StopThread() {
		this.isThreadStarted = false;
	}

	void OnDestroy () {
		// Clearing the flag lets the background loop exit after its current pass, so it does not
		// outlive the scene.
		StopThread();
	}
}
