/*
 * Runs repeating countdown timers from one lazily created shared XTimer. In clamps the duration
 * and adds a TimerAction to the list; XTimer.Instance.Update must be called once per frame, since
 * each timer subtracts Time.deltaTime. When a countdown reaches zero the timer calls its callback
 * and restarts from countdownMax, repeating until cancelled or, if invokeCountMax is above 0,
 * until it has fired that many times. Cancel drops the callback and removes the timer from the
 * current Instance's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class XTimer
{
    public class TimerAction
    {
        public int invokeCountZeroToMax { get; protected set; }
        public int invokeCountMaxToZero { get; protected set; }
        public int invokeCountMax { get; protected set; }
        public float countdownMax { get; protected set; }
        protected float countdown;
        protected Action<TimerAction> onTimerEndAction;

        public TimerAction(float countdownMax, Action<TimerAction> onTimerEndAction)
        {
            // This constructor leaves invokeCountMax at 0, so the timer repeats until cancelled.
            countdown = this.countdownMax = countdownMax;
            this.onTimerEndAction = onTimerEndAction;
        }
        public TimerAction(float countdown, int invokeCountMax, Action<TimerAction> onTimerEndAction)
        {
            this.countdown = countdownMax = countdown;
            this.onTimerEndAction = onTimerEndAction;
            this.invokeCountMax = invokeCountMax;
            this.invokeCountZeroToMax = 0;
            this.invokeCountMaxToZero = invokeCountMax;
        }

        public void Invoke()
        {
            invokeCountZeroToMax++;
            invokeCountMaxToZero--;
            if (onTimerEndAction != null)
                onTimerEndAction.Invoke(this);

            // Checked after the callback, so the callback still sees the final counts; with
            // invokeCountMax 3 the third call makes invokeCountZeroToMax 3 and cancels.
            if (invokeCountMax > 0 && invokeCountZeroToMax == invokeCountMax)
                Cancel();
        }
        public void UpdateCountDownMax(float countdownMax, bool isResetCountdown = false)
        {
            this.countdownMax = countdownMax;
            if (isResetCountdown)
                countdown = countdownMax;
        }
        public void ResetCountdown()
        {
            countdown = countdownMax;
        }
        public void Cancel()
        {
            onTimerEndAction = null;
            XTimer.Instance.Remove(this);
        }

        internal void UpdateTime()
        {
            // Overshoot is dropped because the countdown is reset to the full countdownMax, and at
            // most one call happens per frame even when deltaTime spans several periods.
            countdown -= Time.deltaTime;
            if (countdown <= 0)
            {
                Invoke();
                if (this != null)
                    ResetCountdown();
            }
        }
    }

    public static XTimer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new XTimer();
            }
            return instance;
        }

        set
        {
            instance = value;
        }
    }

    static XTimer instance;

    List<TimerAction> listUpdateAction;

    public XTimer()
    {
        listUpdateAction = new List<TimerAction>();
    }

    /// <summary>
    /// Private, yet reachable from the nested TimerAction.Cancel, as nested types may use the outer
    /// type's private members.
    /// </summary>
    void Remove(TimerAction updateAction)
    {
        listUpdateAction.Remove(updateAction);
    }

    public void RemoveAll()
    {
        for (int i = 0; i < listUpdateAction.Count; i++)
        {
            listUpdateAction[i].Cancel();
        }
        listUpdateAction.Clear();
    }

    public void Update()
    {
        if (listUpdateAction.Count > 0)
        {
            // Count is read on each pass, so a timer added by a callback during this loop is
            // updated in the same frame.
            for (int i = 0; i < listUpdateAction.Count; i++)
            {
                TimerAction updateAction = listUpdateAction[i];
                if (updateAction != null)
                    updateAction.UpdateTime();
                else
                    Remove(updateAction);
                // A timer that was removed leaves the next one at this index; it is updated next.
                if (i < listUpdateAction.Count && listUpdateAction[i] != updateAction)
                    i--;
            }
        }
    }

    /// <param name="countdown">倒计时时长 timer</param>
    /// <param name="onTimerEndAction">倒计时回调</param>
    public static TimerAction In(float countdown, Action<TimerAction> onTimerEndAction)
    {
        // Durations below 0.003921569 seconds, zero and negative ones included, are raised to it
        // and those above 65535 are lowered, so a zero countdown fires on the next Update.
        countdown = Mathf.Clamp(countdown, 0.003921569f, 65535);
        TimerAction updateAction = new TimerAction(countdown, onTimerEndAction);
        Instance.listUpdateAction.Add(updateAction);
        return updateAction;
    }
    public static TimerAction In(float countdown, int invokeCountMax, Action<TimerAction> onTimerEndAction)
    {
        countdown = Mathf.Clamp(countdown, 0.003921569f, 65535);
        TimerAction updateAction = new TimerAction(countdown, invokeCountMax, onTimerEndAction);
        Instance.listUpdateAction.Add(updateAction);
        return updateAction;
    }
}
