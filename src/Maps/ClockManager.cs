/*
 * Wraps the turn clock and adds a real-time radial that counts down a player's time, which is set
 * by the chosen limit. StartRealtimeClock fills the radial from 0 to 1 over that many seconds,
 * turns its handle with the fill and invokes PlayerRanOutOfTimeCallback when it is full. While
 * online it sends the fill over the network about once a second. SetRealtimeClockOnline eases the
 * radial to a received fill plus a small lag allowance.
 */
using System;
using DarkTonic.MasterAudio;
using Network;
using DG.Tweening;
using Game;
using UnityEngine;
using Types;

namespace Maps
{
    [Serializable]
    public class ClockManager
    {
        /// <summary>
        /// Seconds between two sends of the real-time fill while online.
        /// </summary>
        private const float RealtimeClockSendRate = 1;
        private bool _usingRealtimeClock = true;

[SerializeField] private Clock _clock;

        public RealTimeCallback PlayerRanOutOfTimeCallback;
        public delegate void RealTimeCallback();

        private Tweener _realtimeTweener;
        private float _nextRealTime;

        private float _secondsToAdd;
        private float _lagCompensation;

        public void Initialize(TimeLimitType timeLimit)
        {
            switch (timeLimit)
            {
                case TimeLimitType.Medium:
                    _secondsToAdd = 60;
                    // Each lag allowance equals 1.5 seconds of its clock: .025 of 60, .05 of 30
                    // and .0125 of 120.
                    _lagCompensation = .25f  / 10;
                    break;
                
                case TimeLimitType.Short:
                    _secondsToAdd = 30;
                    _lagCompensation = .5f / 10;
                    break;
                
                // With this flag off, StartRealtimeClock and StopRealtimeClock return at once.
                case TimeLimitType.NoLimit:
                    _usingRealtimeClock = false;
                    break;
                
                default:
                    _secondsToAdd = 120;
                    _lagCompensation = .125f / 10;
                    break;
            }
        }
    
        public void IncrementClock(int slices, float time = 0)
        {
            _clock.IncrementClock(slices, time);
        }

        public void ResetClocks()
        {
            _clock.Reset();
        }

        public void SetSlowEffect(bool value)
        {
            _clock.SetSlowEffect(value);
        }

        public void StartRealtimeClock()
        {
            if(!_usingRealtimeClock) return;
            
            _clock.RealTimeRadial.fillAmount = 0;
            _realtimeTweener = _clock.RealTimeRadial.DOFillAmount(1, _secondsToAdd).OnComplete(() => { PlayerRanOutOfTimeCallback.Invoke(); }).OnUpdate(() =>
            {
                // The handle angle follows the fill, e.g. fill .25 gives -90 degrees, a quarter
                // turn clockwise.
                _clock.RealTimeClockHandle.transform.rotation = Quaternion.Euler(0, 0, -360 * _clock.RealTimeRadial.fillAmount);
                
                // OnUpdate runs every frame, so _nextRealTime limits sends to one per
                // RealtimeClockSendRate seconds.
                if (GameManager.IsOnline && Time.time >= _nextRealTime)
                {
                    _nextRealTime = Time.time + RealtimeClockSendRate;
                    SendRealtimeInfo(_clock.RealTimeRadial.fillAmount);
                }
            }).SetEase(Ease.Linear);
        }

        public void StopRealtimeClock()
        {
            if(!_usingRealtimeClock) return;
            _realtimeTweener.Kill();
            _clock.RealTimeRadial.fillAmount = 0;
            _clock.RealTimeClockHandle.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        
        private void SendRealtimeInfo(float fillAmount)
        {
            QuaderiaData data = NetworkManager.Instance.DataPool.Get();
            data.Set(DataIndex.RealtimeClockPosition, fillAmount);
            NetworkManager.SendData(OpCode.RealtimeClockInfo, data);
        }
        
        public void SetRealtimeClockOnline(float fillAmount)
        {
            // Example: a received .98 on a Medium clock becomes 1.005 and is then clamped to 1.
            fillAmount += _lagCompensation;
            
            if(fillAmount > 1) fillAmount = 1;
            // The earlier tween is killed, so only the latest update runs on the radial and Stop
            // ends it.
            _realtimeTweener.Kill();
            // The one-second tween matches the send rate, so the radial moves steadily between
            // updates; this tween has no OnComplete, so running out of time is not signalled from
            // here.
            _realtimeTweener = _clock.RealTimeRadial.DOFillAmount(fillAmount, 1).OnUpdate(() =>
            {
                _clock.RealTimeClockHandle.transform.rotation = Quaternion.Euler(0, 0, -360 * _clock.RealTimeRadial.fillAmount);
            }).SetEase(Ease.Linear);
        }
    }
}
