using System;
using System.Threading;

namespace BRARIBEX.Speech
{
    /// <summary>
    /// This is a one-shot timeout. After start, the action runs once unless pause or another start
    /// comes first. Another start restarts the full countdown.
    /// </summary>
    class SoftwareWatchdog
    {
        // Timer variable to handle the timeout functionality
        private Timer _watchdogTimer;
        // Action to be performed upon timeout
        private Action _timeoutAction;
        // The value of timeout
        private int _timeoutMilliseconds;
        private bool _isConditionMet;
        private string _watchdogName;
        // To protect the resource in multiple thread
        private object _lockObject = new object();

        /// <summary>
        /// Constructs a SoftwareWatchdog type object.
        /// </summary>
        /// <param name="timeoutMilliseconds">The milliseconds for timeout.</param>
        /// <param name="timeoutAction">The callback function while time elapsed</param>
        public SoftwareWatchdog(int timeoutMilliseconds, Action timeoutAction, string name)
        {
            _timeoutMilliseconds = timeoutMilliseconds;
            _timeoutAction = timeoutAction;
            // This starts false, so a first registerCondition(false) changes nothing and does not
            // arm the timer; call start for that.
            _isConditionMet = false;
            _watchdogName = name;
            // The timer is created disarmed, so nothing fires until start.
            _watchdogTimer = new Timer(
                watchdogCallback,
                null,
                Timeout.Infinite,
                Timeout.Infinite);
        }

        /// <summary>
        /// Detection watchdog start.
        /// </summary>
        public void start()
        {
            lock (_lockObject)
            {
                UnityLog.Log("SoftwareWatchdog:" + _watchdogName + " start.");
                // A period of Infinite makes the timer fire once. Each call resets the countdown
                // to the full timeout.
                _watchdogTimer.Change(_timeoutMilliseconds, Timeout.Infinite);
            }
        }

        /// <summary>
        /// RegisterCondition
        /// </summary>
        /// <param name="newCondition">When true the watchdog pauses, when false it starts again</param>
        public void registerCondition(bool newCondition)
        {
            // This acts only on a change of value: true pauses and false restarts the full
            // countdown. Repeating a value leaves a running countdown alone. The nested start and
            // pause take the same lock again, which Monitor allows.
            lock (_lockObject)
            {
                // ValueChange
                if (newCondition != _isConditionMet)
                {
                    UnityLog.Log(
                        "SoftwareWatchdog:" + _watchdogName + " RegisterCondition state from "
                        + _isConditionMet + " to " + newCondition
                        );

                    if (newCondition)
                    {
                        pause();
                    }
                    else
                    {
                        start();
                    }
                }

                _isConditionMet = newCondition;
            }
        }

        /// <summary>
        /// Pauses the watchdog timer until start is called again.
        /// </summary>
        public void pause()
        {
            lock (_lockObject)
            {
                UnityLog.Log("SoftwareWatchdog:" + _watchdogName + " paused.");
                _watchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void watchdogCallback(Object state)
        {
            lock (_lockObject)
            {
                // The action runs while the lock is held, so start, pause and registerCondition
                // wait until it returns.
                _timeoutAction?.Invoke();
            }
        }

        /// <summary>
        /// Disposes the watchdog timer.
        /// </summary>
        public void stop()
        {
            lock (_lockObject)
            {
                // Disposal is final. A later start or pause throws ObjectDisposedException.
                _watchdogTimer.Dispose();
            }
        }
    }
}
