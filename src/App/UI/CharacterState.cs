/*
 * Works out the play state of one play area from its stored user data and the clock, and reports
 * each change through OnChangeState. UpdateState returns None or BeforePlay from the toy, present
 * and base-time fields. Otherwise it compares now with the base time plus the current turn's wait
 * interval, and with that sum plus AppMain.TimeUpTime. The remaining time is left in Time as a
 * side effect. The constructor runs one update before any callback can be attached, so the first
 * state is never reported.
 */
using UnityEngine;
using System;
using App.UI;
using Cymemex.Framework;

namespace App.UI
{
	/// <summary>
	/// 1つの遊ぶ領域が持つ状態を管理するクラス
	/// </summary>
	public class CharacterState
	{
		private App.System.User.PlayArea _playArea;
		private AppMain.PlayAreaState _state;
		/// <summary>
		/// One wait interval per turn, indexed by the area's turn counter. It stays empty until
		/// InitializeTimes runs, so until then every turn counts as past the last interval.
		/// </summary>
		private global::System.TimeSpan[] _nextTimes = new global::System.TimeSpan[0];
		/// <summary>
		/// Written by updatePlayState: the time until the area becomes strokable, or, once it is
		/// strokable, the time until it times up.
		/// </summary>
		private global::System.TimeSpan _time = new global::System.TimeSpan(0, 0, 0); // 撫でるまでの残り時間
		
		/// <summary>
		/// 状態が変わった時に実行されるdelegate
		/// </summary>
		public Action<AppMain.PlayAreaState, AppMain.PlayAreaState> OnChangeState { get; set; }

		/// <summary>
		/// キャラクターのインデックス
		/// </summary>
		public int charaIdx { get; set; }
		
		/// <summary>
		/// 現在の状態
		/// </summary>
		public AppMain.PlayAreaState State { get { return _state; } }

		/// <summary>
		/// 残り時間
		/// </summary>
		public global::System.TimeSpan Time
		{
			get { return _time; }
			set { _time = value; }
		}

		/// <summary>
		/// ベース時刻
		/// </summary>
		public int BaseTime
		{
			get { return AppUtil.DateTimeToTime(_playArea.baseTime); }
		}

		/// <summary>
		/// スペシャルトイかどうか
		/// </summary>
		public bool isSpecial
		{
			get { return _playArea.specialPresentId > 0; }
		}
		
		/// <summary>
		/// 撫でられる状態かどうか
		/// </summary>
		public bool IsStrokable()
		{
			if (State == AppMain.PlayAreaState.Stroke || State == AppMain.PlayAreaState.StrokeTimeUp || State == AppMain.PlayAreaState.StrokeTimeUpSnacked)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 残りの撫でられる回数を返す
		/// </summary>
		public int GetRemainNum()
		{
			// Zero once the turn counter reaches the number of intervals; 3 intervals at turn 1
			// leave 2.
			return _nextTimes.Length - _playArea.turn;
		}

		public CharacterState(App.System.User.PlayArea playArea, int charaIdx)
		{
			_playArea = playArea;
			this.charaIdx = charaIdx;
			UpdateState();
		}
		
		/// <summary>
		/// 一定時間復帰時間を初期化する
		/// </summary>
		public void InitializeTimes()
		{
			App.Entity.Toy toy = Core.I.App.master.toys[Core.I.App.user.ToyList[_playArea.toyListIndex].toyId];
			int[] times = AppUtil.GetPlayAreaStrokeTimeInterval(charaIdx, toy, true);
			int count = 0;
			// Keeps entries up to the first zero after index 0, and index 0 may itself be zero.
			// For {0, 30, 60, 0, 90} the count is 3, giving intervals of 0, 30 and 60 minutes.
			for(int i = 0; i < times.Length; i++){
				if(i != 0 && times[i] == 0){
					break;
				}
				count ++;
			}
			_nextTimes = new global::System.TimeSpan[count];
			for (int i = 0; i < count; i++)
			{
				_nextTimes[i] = new global::System.TimeSpan(0, times[i], 0);
			}
		}

		/// <summary>
		/// 撫でられるまでの時刻のインターバルを経過時間の半分にします
		/// </summary>
		public void SetHalfTime()
		{
			for (int i = 0; i < _nextTimes.Length; i++)
			{
				// Truncates to whole minutes, so 45 becomes 22, and each call halves again. A
				// later InitializeTimes rebuilds the intervals at full length.
				_nextTimes[i] = new global::System.TimeSpan(0, (int)(_nextTimes[i].TotalMinutes / 2), 0);
			}
		}
		
		/// <summary>
		/// 状態を更新する
		/// </summary>
		public AppMain.PlayAreaState UpdateState()
		{
			AppMain.PlayAreaState preState = _state;
			_state = updateState();

			// Only a real change reaches the callback, so listeners see each transition once,
			// however often this is polled.
			if (_state != preState)
			{
				if (OnChangeState != null)
				{
					OnChangeState(preState, _state);
				}
			}
			return _state;
		}

		/// <summary>
		/// 状態を更新する
		/// </summary>
		private AppMain.PlayAreaState updateState()
		{
			if (this._playArea.toyListIndex < 0)
			{
				return AppMain.PlayAreaState.None;
			}
			else if (this._playArea.presentId == 0 || _playArea.baseTime == global::System.DateTime.MinValue)
			{
				return AppMain.PlayAreaState.BeforePlay;
			}
			// The intervals are rebuilt only on the first update that finds a present placed and a
			// base time set.
			if (_state == AppMain.PlayAreaState.None || _state == AppMain.PlayAreaState.BeforePlay)
			{
				InitializeTimes();
			}

			return updatePlayState();
		}

		/// <summary>
		/// 遊ぶ状態を更新する
		/// </summary>
		private AppMain.PlayAreaState updatePlayState()
		{
			DateTime now = global::System.DateTime.Now;
			//基準となる時刻から、撫でるまでの時間をベースにして現在の状態を決定する
			global::System.TimeSpan span;
			if (_playArea.turn >= _nextTimes.Length)
			{
				span = new global::System.TimeSpan(0, 0, 0);
			}
			else
			{
				span = _nextTimes[_playArea.turn];
			}
			DateTime timeUpTime = (_playArea.baseTime + span + AppMain.TimeUpTime);// 遊ぶ状態に変わる時間に、タイムアップ状態（撫でられる）時間を加えた時刻。これ以降はタイムアップ状態になる
			DateTime isReadyTime = (_playArea.baseTime + span);// 遊ぶ状態に変わる時間。これ以降は撫でられる状態になる
			bool isTimeUp = false;
			bool isReady = false;
			// Time-up is never reported on turn 0. Example at turn 1 with a 30-minute interval and
			// base time B: at B+20 min the state is StrokeWait and Time is 10 min. At B+35 min it
			// is Stroke, with Time measured to B+30 min+TimeUpTime. After that it is StrokeTimeUp,
			// or StrokeTimeUpSnacked if isSnack is 1.
			if(timeUpTime <= now && _playArea.turn > 0){
				isTimeUp = true;
			}else if(isReadyTime <= now){
				this.Time = timeUpTime - now;
				isReady = true;
			} else {
				this.Time = isReadyTime - now ;
			}
			if (_playArea.turn >= _nextTimes.Length)
			{
				if (isTimeUp == true)
				{
					if (_playArea.isSnack == 1) {
						return AppMain.PlayAreaState.PresentTimeUpSnacked;
					} else {
						return AppMain.PlayAreaState.PresentTimeUp;
					}
				}
				else
				{
					return AppMain.PlayAreaState.Present;
				}
			}
			else
			{
				if (isTimeUp == true)
				{
					if (_playArea.isSnack == 1) {
						return AppMain.PlayAreaState.StrokeTimeUpSnacked;
					} else {
						return AppMain.PlayAreaState.StrokeTimeUp;
					}
				}
				else if (isReady == true)
				{
					return AppMain.PlayAreaState.Stroke;
				}
				else
				{
					return AppMain.PlayAreaState.StrokeWait;
				}
			}
		}

		/// <summary>
		/// TimeSpanを HH:MM:SS 表記に変換する
		/// </summary>
		public string TimeToStr(global::System.TimeSpan aSpan)
		{
			// Zero or negative spans show as all zeros. Only the Hours component is used, so any
			// whole days are dropped.
			if(aSpan.TotalSeconds <= 0)
			{
				return "00:00:00";
			}
			int h = aSpan.Hours;
			int m = aSpan.Minutes;
			int s = aSpan.Seconds;

			return ((h < 10) ? "0" : "") + h
				+ ":" + ((m < 10) ? "0" : "") + m
					+ ":" + ((s < 10) ? "0" : "") + s;
		}

		/// <summary>
		/// 撫でられるまでの時刻が過ぎていた場合にかかるダイヤの数を返す
		/// </summary>
		public int GetDiaCost(global::System.TimeSpan aSpan)
		{
			return AppUtil.GetStrokeTimeCrunchDiaCost(aSpan);
		}
	}
}
