/*
 * Runs a global state machine as a singleton. Fixed State objects are linked by allowed
 * transitions in Awake. Unity's Update, FixedUpdate and LateUpdate callbacks are forwarded to the
 * current state, which republishes them as UniRx streams. UI and game code subscribe to a state's
 * OnStart and OnEnd and request changes through ShiftTo. A request is ignored unless Awake
 * registered that edge.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;
using HyperCasual;
using HyperCasual.Store.Rate;

using Unit = UniRx.Unit;

public class StateManager : SingletonMonoBehaviour<StateManager>
{
    /// <summary>
    /// This is a named state holding its own outgoing edges and event streams. Because the
    /// instances are static, their subscriptions outlive any single StateManager.
    /// </summary>
    public class State
    {
        public string Name { get; private set; }

        Subject<Unit> StartSubject = new Subject<Unit>();
        Subject<Unit> EndSubject = new Subject<Unit>();
        Subject<Unit> UpdateSubject = new Subject<Unit>();
        Subject<Unit> FixedUpdateSubject = new Subject<Unit>();
        Subject<Unit> LateUpdateSubject = new Subject<Unit>();


        public IObservable<Unit> OnStart => StartSubject;
        public IObservable<Unit> OnEnd => EndSubject;
        public IObservable<Unit> OnUpdate => UpdateSubject;
        public IObservable<Unit> OnFixedUpdate => FixedUpdateSubject;
        public IObservable<Unit> OnLateUpdate => LateUpdateSubject;


        /// <summary>
        /// These are the states this one may shift to. Using a HashSet means registering the same
        /// edge twice has no effect.
        /// </summary>
        HashSet<State> nextStates = new HashSet<State>();


        public State(string name)
        {
            Name = name;
        }

        /// <summary>
        /// This registers the edge current → next. It returns true only if the edge already
        /// existed, which is why Awake discards the result.
        /// </summary>
        public static bool operator >(State current, State next)
        {
            return !(current.nextStates.Add(next));
        }

        /// <summary>
        /// This registers the edge in reverse: Title &lt; SkinUI adds SkinUI → Title.
        /// </summary>
        public static bool operator <(State next, State prev)
        {
            return prev > next;
        }

        bool CanShiftTo(State next)
        {
            return nextStates.Contains(next);
        }

        /// <summary>
        /// The old state's OnEnd fires before current changes. Then next's OnStart fires after
        /// current already points to next. That lets an OnStart handler call ShiftTo again from the
        /// new state, as Back does.
        /// </summary>
        public void ShiftTo(State next)
        {
            if (CanShiftTo(next))
            {
                StateManager.current.EndSubject.OnNext(Unit.Default);
                StateManager.current = next;
                next.StartSubject.OnNext(Unit.Default);
            }
        }

        public void Update()
        {
            // The Escape check runs on every frame in every state, since each state's Update
            // reaches this line.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                SDK.ShowAD(ADType.AD_QuitGame);
            }
            UpdateSubject.OnNext(Unit.Default);
        }

        public void FixedUdate()
        {
            FixedUpdateSubject.OnNext(Unit.Default);
        }

        public void LateUpdate()
        {
            LateUpdateSubject.OnNext(Unit.Default);
        }
    }


    public static readonly State Init = new State("Init");
    public static readonly State Title = new State("Title");
    public static readonly State SkinUI = new State("Skin");
    public static readonly State SettingUI = new State("Setting");
    public static readonly State StatisticsUI = new State("Statistics");
    public static readonly State TournamentUI = new State("TournamentUI");
    public static readonly State Matching = new State("Matching");
    public static readonly State CountDown = new State("CountDown");
    public static readonly State Game = new State("Game");
    public static readonly State LosePlayer = new State("Lose");
    public static readonly State Success = new State("Success");
    public static readonly State Result = new State("Result");
    public static readonly State RouletteUI = new State("Roulette");
    public static readonly State Back = new State("Back");




    /// <summary>
    /// This starts as Init in Awake, and Init's OnStart never fires because it is never entered
    /// through ShiftTo.
    /// </summary>
    static State current;

    void Awake()
    {
        current = Init;

       
        // The non-short-circuit | evaluates both sides, so each line registers every edge it
        // names. For example, Title > SkinUI | Title < SkinUI adds both Title → SkinUI and SkinUI
        // → Title.
        _ = Init > Title;
        _ = Title > SkinUI | Title < SkinUI;
        _ = Title > SettingUI | Title < SettingUI;
        _ = Title > StatisticsUI | Title < StatisticsUI;
        _ = Title > TournamentUI | Title < TournamentUI;
        _ = Title > Matching;
        _ = TournamentUI > Matching;
        _ = TournamentUI > RouletteUI;
        _ = Matching > CountDown;
        _ = CountDown > Game;
        _ = Game > LosePlayer | LosePlayer > Result;
        _ = Game > Success | Success > Result | Result > RouletteUI;
        _ = Result > Back;
        _ = RouletteUI > Back;
        _ = Back > Title;
    }

    void Start()
    {
        // One second after LosePlayer starts, this asks for Result. The request only takes effect
        // if the state is still LosePlayer.
        LosePlayer.OnStart.Delay(TimeSpan.FromSeconds(1.0)).Subscribe(_ => ShiftTo(Result));
        // Back is a pass-through: entering it immediately shifts to Title within the same ShiftTo
        // call.
        Back.OnStart.Subscribe(_ => ShiftTo(Title));
        Success.OnEnd.Subscribe(a =>
        {

            // On leaving Success, the rate dialog shows only when the player finished first and
            // has played at least the configured count.
            if (ScoreManager.Instance.playerOrder == 1 && ScoreManager.Instance.PlayCount >= SettingManager.Instance.PlayCountForFistRating)
            {
                RateManager.Instance.ShowRateDialog();
            }
        });
    }

    void Update()
    {
        current.Update();
    }

    void FixedUpdate()
    {
        current.FixedUdate();
    }

    void LateUpdate()
    {
        current.LateUpdate();
    }

    IEnumerator Timer(float sec)
    {
        yield return new WaitForSeconds(sec);
        ShiftTo(Title);
    }

    public void ShiftTo(State next)
    {
        current.ShiftTo(next);
    }

    public bool NowStateIs(State dest)
    {
        return current == dest;
    }
}
