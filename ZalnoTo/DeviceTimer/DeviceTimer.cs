/*
 * Keeps a stack of one-shot timers for nested timeouts. StarteTimer pushes and starts a timer,
 * BeendeTimer stops and pops the newest one, and Reset disposes all of them. When a timer elapses,
 * OnTimedEvent finds its position in the stack, sets the any-timeout flag, and also sets the
 * first-timeout flag if it is the bottom timer. Each step is reported to OnLogge subscribers. The
 * flags are cleared whenever the stack becomes empty or a new bottom timer is pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace ZalnoTo.DeviceTimer
{
    public delegate void LogEvent(object sender, string eventMessage);
    //-----------------------------------------------
    
    internal class OneTimer
    {
        public System.Timers.Timer timer;
        public string wer;
        public int timeout;
        public DateTime created;

        /// <summary>
        /// Timeout is in milliseconds; the timer is created stopped, and AutoReset false makes it
        /// fire only once.
        /// </summary>
        public OneTimer(int Timeout, string _wer)
        {
            wer = _wer;
            timeout = Timeout;
            created = DateTime.Now;
            timer = new System.Timers.Timer(Timeout);
            timer.AutoReset = false;
        }
    }

    /// <summary>
    /// Device_Timer - stack-Implementierung
    /// </summary>
    public class Device_Timer
    {
        public Device_Timer()
        {
            Reset();
        }

        #region private functions
        private bool _FirstTimeout;
        private bool _AnyTimeout;
        /// <summary>
        /// True only when the bottom timer (level 0) elapsed; it stays set until the stack empties
        /// or Reset runs.
        /// </summary>
        public bool FirstTimeout { get { return _FirstTimeout; } }

        #endregion private function

        #region logging

        // Logging over Event
        private event LogEvent FOnLogEvent;
        
        public event LogEvent OnLogge
        {
            add { FOnLogEvent += value; }
            remove { FOnLogEvent -= value; }
        }
        
        private void Logge(string eventMessage)
        {
            if (FOnLogEvent != null)
                FOnLogEvent(this, eventMessage);
        }
        #endregion logging
        /// <summary>
        /// The list index is the nesting level, and the last element is the newest timer.
        /// </summary>
        private List<OneTimer> TimerList = new List<OneTimer>();

        
        // Event-Handler für jeden Timer
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Set before the search, so it is true even if the elapsed timer is no longer in the
            // list.
            _AnyTimeout = true;
            for (int itm = 0; itm < TimerList.Count; itm++)
             { OneTimer Timer = TimerList[itm];
               // The sender is matched against the list to find its level; with three timers
               // pushed, the oldest one firing gives itm 0 and sets FirstTimeout.
               if (Timer.timer.Equals(source))
                 { if (itm == 0)
                        _FirstTimeout = true;
                   if (!String.IsNullOrEmpty(Timer.wer))
                        Logge(String.Format("*** Timeout level {0} from {1} on {2}, created {3} with timeout {4}", itm, Timer.wer,
                            e.SignalTime, Timer.created, Timer.timeout));
                    else
                        Logge(String.Format("*** Timeout level {0} on {1}, created {2} with timeout {3}", itm,
                            e.SignalTime, Timer.created, Timer.timeout));
                    // Each timer object is added to the list once, so the search stops at the
                    // first match.
                    break;
                 }
             }
        }
        // Reset aller Timer
        public void Reset()
        {   foreach (OneTimer Timer in TimerList)
                Timer.timer.Dispose();
            TimerList.Clear();
            _FirstTimeout = false;
            _AnyTimeout = false;
        }
        
        /// <summary>
        /// Zero or negative timeouts return false and leave the stack and flags unchanged.
        /// </summary>
        public bool StarteTimer(int Timeout, string wer)
        {   if (Timeout <= 0) return false;
            // Pushing a new bottom timer clears flags left over from an earlier stack.
            if (TimerList.Count==0)
            {   _FirstTimeout = false;
                _AnyTimeout = false;
            }
            OneTimer Timer = new OneTimer(Timeout, wer);
            // The handler is attached before Start so that an early elapse still reaches
            // OnTimedEvent.
            Timer.timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            Timer.timer.Start();
            // The logged level is the new index, for example 0 for the first push.
            TimerList.Add(Timer);
            if (String.IsNullOrEmpty(wer))
                Logge(String.Format("Start timer level {0}, Timeout={1} ms", TimerList.Count - 1, Timeout));
            else
                Logge(String.Format("{0} Start timer level {1}, Timeout={2} ms", wer, TimerList.Count - 1, Timeout));
            return true;
        }
        
        public bool StarteTimer(int Timeout)
        {   return StarteTimer(Timeout, null);
        }
        
        public bool BeendeTimer()
        {   int cnt=TimerList.Count;
            if (cnt==0) return false;
            OneTimer Timer = TimerList[cnt-1];
            // Only the newest timer is stopped; outer timers keep running.
            Timer.timer.Stop();
            if (String.IsNullOrEmpty(Timer.wer))
                Logge(String.Format("End timer level {0}", cnt - 1));
            else
                Logge(String.Format("{0} End timer level {1}", Timer.wer, cnt - 1));
            Timer.timer.Dispose();
            TimerList.RemoveAt(cnt - 1);
            // While outer timers remain, the flags persist, so a nested timeout is still reported
            // by TimeoutOccured until the last pop.
            if (TimerList.Count==0)
            {   _FirstTimeout = false;
                _AnyTimeout = false;
            }
            return true;
        }
        public bool TimeoutOccured()
        {   return _AnyTimeout;
        }
    }
}
