/*
 * Keeps one game-wide time scale built from per-key requests, and also supplies real-time deltas
 * and a web clock lookup. Actions register or remove a multiplier or a ceiling under a
 * UnityEngine.Object key. ComputeTime folds these into a desired scale, and each frame Update
 * eases Time.timeScale toward it and rescales the fixed timestep. GetDeltaTime gives actions a
 * delta for their chosen time mode. The web time is parsed, saved in PlayerPrefs and used by
 * IsBeforeThisDateConditionalAction to pick one of two actions. Instance access goes through Get,
 * which returns null until a TimeManager has run Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

namespace lemon
{

/// <summary>
/// Actions   Changes time scale from now
/// </summary>
public class MultiplyTimeAction: Action{

    public MultiplyTimeAction(UnityEngine.Object identifier, float multiplier):base()
    {
        id = identifier;
        this.multiplier = multiplier;
    }

    public UnityEngine.Object id;
    public float multiplier;

    /// <summary>
    /// Registers the multiplier and stops after one step, so the change stays in force until a
    /// FinishTimeMultiplierAction with the same identifier removes it.
    /// </summary>
    protected override ActionStatus Step()
    {
        TimeManager.Get().MultiplyTime(id, multiplier);

        return ActionStatus.Stopped;
    }
}

/// <summary>
/// Actions to finish and resture the done multiplier, targeting a specified key
/// </summary>
public class FinishTimeMultiplierAction: Action{

    UnityEngine.Object id;

    public FinishTimeMultiplierAction(UnityEngine.Object identifier):base()
    {
        id = identifier;
    }

    protected override ActionStatus Step()
    {
        // Removing a key that is not registered does nothing.
        TimeManager.Get().FinishMultiplier(id);

        return ActionStatus.Stopped;
    }
}

/// <summary>
/// Actions set the minimum of time for its duration
/// </summary>
public class SetMinTimeAction: Action{

    UnityEngine.Object id;
    public float minTime;
    /// <summary>
    /// The multiplier argument is stored as the ceiling value.
    /// </summary>
    public SetMinTimeAction(UnityEngine.Object identifier, float multiplier):base()
    {
        id = identifier;
        minTime = multiplier;
    }

    protected override ActionStatus Step()
    {
        // The ceiling caps the scale until a FinishMinTimeAction with the same identifier removes
        // it.
        TimeManager.Get().SetTimeMin(id, minTime);

        return ActionStatus.Stopped;
    }
}

/// <summary>
/// Actions to finish the minimum time, targeting a specified key
/// </summary>
public class FinishMinTimeAction: Action{

    UnityEngine.Object id;
    public FinishMinTimeAction(UnityEngine.Object identifier):base()
    {
        id = identifier;
    }

    protected override ActionStatus Step()
    {
        TimeManager.Get().RemoveMinTime(id);

        return ActionStatus.Stopped;
    }
}

/// <summary>
/// Time Manager
/// 
/// Game wise Time manager
/// 
/// Lets modify the time scale by id and restriction without effecting the others
/// </summary>
public class TimeManager : MonoBehaviour {

    public class TimeMultiplierId : UnityEngine.Object
    {
        public TimeMultiplierId(string name)
        {

        }
    }

    public static float realDeltaTime
    {
        get
        {
            // This is the time between the last two TimeManager updates, measured with
            // realtimeSinceStartup, so it ignores Time.timeScale.
            return Get().m_realDeltaTime;
        }
    }

    private static TimeManager ms_instance;
    /// <summary>
    /// Get Singleton Interface
    /// </summary>
    /// <returns>global TimeManager</returns>
    public static TimeManager Get()
    {
        return ms_instance;
    }

    /// <summary>
    /// When false, the eased branch of Update forces a scale of 1, but near-zero targets and frame
    /// overrides still apply.
    /// </summary>
    public bool allowScaleTime = true; //includes defaults
    /// <summary>
    /// -1 means no override; any other value replaces the scale for one frame and is then cleared.
    /// </summary>
    public float overrideFrameScaleTime = -1; //Override single actions

    float m_defaultFixedTimeStep;

    float m_lastTimeSinceStartup;
    public float m_realDeltaTime;

    float m_desiredTime = 1f;

    private void Awake()
    {
        ms_instance = this;

        // The dictionaries are created in Awake, so they exist before any Start call registers
        // with them.
        ms_instance.Init();
    }

    private void Start()
    {
        m_defaultFixedTimeStep = Time.fixedDeltaTime;
        // The first real delta is measured from this stamp.
        m_lastTimeSinceStartup = Time.realtimeSinceStartup;
        m_realDeltaTime = 0f;
    }

    public float GetDeltaTime(TimeMode mode)
    {
        // Game uses the scaled Time.deltaTime, Real uses the manager's unscaled frame delta, and
        // Fixed uses the current fixed step, which Update scales with the time scale.
        float delta = 0f;
        switch (mode)
        {
            case TimeMode.Game:
                delta = Time.deltaTime;
                break;
            case TimeMode.Real:
                delta = m_realDeltaTime;
                break;
            case TimeMode.Fixed:
                delta = Time.fixedDeltaTime;
                break;
            default:
                delta = Time.deltaTime;
                break;
        }

        return delta;
    }

    private void Update()
    {
        float desiredT = 1f;

        // A target at or below 0.001 is applied at once, which gives an immediate pause.
        if (m_desiredTime <= 0.001f)
        {
            Time.timeScale = m_desiredTime;
        }
        else
        {
            // Leaving a pause also jumps straight to the target, because at a scale of zero
            // Time.deltaTime is zero and the lerp below would not move.
            if (Time.timeScale <= 0.001f)
            {
                Time.timeScale = m_desiredTime;
            }
            else
            {
                // Otherwise the scale eases toward the target with t = Time.deltaTime * 50, which
                // Lerp clamps to 1. For example, scale 1, target 0.2 and deltaTime 0.01 give t 0.5
                // and a new scale of 0.6.
                desiredT = Mathf.Lerp(Time.timeScale, m_desiredTime, Time.deltaTime*50f);
                Time.timeScale = (allowScaleTime) ? (desiredT) : (1f);
            }
        }

        if(overrideFrameScaleTime != -1)
        {
            Time.timeScale = overrideFrameScaleTime;
        }

        //reset this frame override
        overrideFrameScaleTime = -1;

        if (Time.timeScale > 0.001f)
        {
            // Scaling the fixed step with the time scale keeps the number of physics steps per
            // real second about the same; the step is left unchanged while the scale is near zero.
            Time.fixedDeltaTime = m_defaultFixedTimeStep * Time.timeScale;
        }


        // The delta comes from real time, so the scale changes above do not affect it.
        m_realDeltaTime = Time.realtimeSinceStartup - m_lastTimeSinceStartup;
        m_lastTimeSinceStartup = Time.realtimeSinceStartup;
    }

    Dictionary<UnityEngine.Object, float> m_timeModifierMultipliy;
    Dictionary<UnityEngine.Object, float> m_timeModifierMin;

    private void Init()
    {
        m_timeModifierMultipliy = new Dictionary<UnityEngine.Object, float>();
        m_timeModifierMin = new Dictionary<UnityEngine.Object, float>();
    }
    private void ComputeTime()
    {
        // Multipliers combine by product, then each ceiling caps the result. For example,
        // multipliers 0.5 and 0.5 with a ceiling of 0.1 give 0.1; with no entries the target is 1.
        float timeScale = 1.0f;
        foreach (KeyValuePair<UnityEngine.Object, float> pair in m_timeModifierMultipliy)
        {
            timeScale *= pair.Value;
        }

        foreach (KeyValuePair<UnityEngine.Object, float> pair in m_timeModifierMin)
        {
            timeScale = Mathf.Min(timeScale, pair.Value);
        }

        m_desiredTime =  timeScale;
    }


     /// <summary>
     /// Sets the time min.
     /// </summary>
     /// <param name="scriptAsking">Script asking.</param>
     /// <param name="multiplier">Multiplier.</param>
    public void SetTimeMin(UnityEngine.Object scriptAsking, float multiplier)
    {
        // A key already present keeps its first value, so call RemoveMinTime before registering a
        // new ceiling under that key.
        if (m_timeModifierMin.ContainsKey(scriptAsking))
            return;

        m_timeModifierMin.Add(scriptAsking, multiplier);
        ComputeTime();
    }


    /// <summary>
    /// Multiplies the time.
    /// </summary>
    /// <param name="scriptAsking">Script asking.</param>
    /// <param name="multiplier">Multiplier.</param>
    public void MultiplyTime(UnityEngine.Object scriptAsking,float multiplier)
    {
        // As with SetTimeMin, the first multiplier under a key holds until FinishMultiplier
        // removes it.
        if (m_timeModifierMultipliy.ContainsKey(scriptAsking))
            return;

        m_timeModifierMultipliy.Add(scriptAsking, multiplier);

        ComputeTime();
    }

    /// <summary>
    /// Removes the minimum time.
    /// </summary>
    /// <param name="scriptAsking">Script asking.</param>
    public void RemoveMinTime(UnityEngine.Object scriptAsking)
    {
        if (!m_timeModifierMin.ContainsKey(scriptAsking))
            return;

        m_timeModifierMin.Remove(scriptAsking);

        ComputeTime();
    }

    /// <summary>
    /// Finishs the multiplier.
    /// </summary>
    /// <param name="scriptAsking">Script asking.</param>
    public void FinishMultiplier(UnityEngine.Object scriptAsking)
    {
        if (!m_timeModifierMultipliy.ContainsKey(scriptAsking))
            return;

        m_timeModifierMultipliy.Remove(scriptAsking);

        ComputeTime();
    }

    public delegate void ReceivedTimeFromInternet(bool success, DateTime currentDate);
    public void GetTimeFromInternet(ReceivedTimeFromInternet callback)
    {
        // The callback runs later from the coroutine, never before this method returns.
        StartCoroutine(GetTimeFromInternetCoroutine(callback));
    }

    private IEnumerator GetTimeFromInternetCoroutine(ReceivedTimeFromInternet callback)
    {
        WWW wwwTime = new WWW("http://free.timeanddate.com/clock/i530jhe7/n302/tluk/tt0/tw0/tm3/td2/th1/tb1");
        // Waits for the download without blocking the frame.
        yield return wwwTime;

        bool done = false;
        // On a network error the callback gets false and the local clock time.
        if (!string.IsNullOrEmpty(wwwTime.error))
        {
            callback(false, System.DateTime.Now);
            done = true;
        }
        else
        {
            //<span id=t1>27/10/2017, 17:03:38</span>
            String timeString = Regex.Match(wwwTime.text, @"<span id=t1>(.*?)</span>").Groups[1].Value;
            // The text between the span tags is read as day/month/year, hours:minutes:seconds;
            // int.Parse accepts the space after the comma. A part split into the wrong number of
            // pieces leaves done false.
            if (!string.IsNullOrEmpty(timeString))
            {
                var splater = timeString.Split(new char[] { ',' });
                if (splater.Length == 2)
                {
                    var date = splater[0].Split(new char[] { '/' });
                    if (date.Length == 3)
                    {
                        var day = int.Parse(date[0]);
                        var month = int.Parse(date[1]);
                        var year = int.Parse(date[2]);
                        var time = splater[1].Split(new char[] { ':' });
                        if (time.Length == 3)
                        {
                            var hour = int.Parse(time[0]);
                            var minute = int.Parse(time[1]);
                            var seconds = int.Parse(time[2]);
                            DateTime timeDone = new System.DateTime(year, month, day, hour, minute, seconds);
                            // The parsed time is saved as an OLE Automation date so that
                            // GetLatestTimeFromInternet can return it later.
                            PlayerPrefs.SetFloat("latestInternetTime", (float)timeDone.ToOADate());
                            callback(true, timeDone);
                            done = true;
                        }

                    }
                }

            }
            // A response that could not be read still gets exactly one callback, with false and
            // the local time.
            if (!done)
            {
                callback(false, System.DateTime.Now);
            }
        }
    }

    public System.DateTime GetLatestTimeFromInternet()
    {
        // When nothing has been saved, the current UTC time is returned.
        float defaultTime = (float)System.DateTime.UtcNow.ToOADate();
        float internetTime = PlayerPrefs.GetFloat("latestInternetTime", defaultTime);
        return System.DateTime.FromOADate(internetTime);
    }

    public static bool IsAprilsFoolDay()
    {
        DateTime currentDate = DateTime.Now;
        // True only on the first day of April by the local clock, and only when the localization
        // check also passes.
        return flatHeroes.LocalizationManager.IsDefaultCurrentLanguageJijijaja() && currentDate.Month == 4 && currentDate.Day == 1;
    }

    public static bool IsBlackFrydayWeekend(DateTime currentDate)
    {

        var dayOfWeek = currentDate.DayOfWeek;

        // Friday to Sunday on days 23 to 29 of November; those seven days always contain one
        // Friday, one Saturday and one Sunday.
        bool isBlackday = (dayOfWeek == DayOfWeek.Friday || dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday);
        return (isBlackday && currentDate.Month == 11 && currentDate.Day >= 23 && currentDate.Day <=29);
    }
}


/// <summary>
/// Waits for the web time, then adds either actionA (current date before dateToCheck) or actionB to
/// this list and lets the list run it.
/// </summary>
public class IsBeforeThisDateConditionalAction : ActionList
{
    private Action m_actionA;
    private Action m_actionB;
    private DateTime m_dateToCheck;
    private DateTime m_curentDate;

    public IsBeforeThisDateConditionalAction(DateTime dateToCheck, Action actionA, Action actionB, bool requireInternet)
        : base()
    {
        m_actionA = actionA;
        m_actionB = actionB;
        m_state = State.WaitingForTime;
        m_dateToCheck = dateToCheck;
        // If the web time cannot be fetched, requireInternet set to true always leads to actionB;
        // when false, the choice is made from local data.
        m_requireInternet = requireInternet;
    }

    private enum State
    {
        WaitingForTime,
        TimeReceived,
        CouldntCheck,
        CheckDone,
    }

    bool m_requireInternet;
    State m_state;

    protected override void OnStart()
    {
        // Clearing first drops the branch added by a previous run, so a restarted check can choose
        // again; a new web request is sent on every start.
        Clear();
        base.OnStart();
        TimeManager.Get().GetTimeFromInternet(GotTimeCallback);
    }
    private void GotTimeCallback(bool success, DateTime currentDate)
    {
        if (success)
        {
            m_curentDate = currentDate;
            m_state = State.TimeReceived;
        }
        else
        {
            m_state = State.CouldntCheck;
        }
    }

    protected override ActionStatus Step()
    {
        switch (m_state)
        {
            case State.WaitingForTime:
                // Reports Started until the callback changes the state.
                return ActionStatus.Started;
            case State.TimeReceived:
                {
                    // The chosen branch is added to this list and started; later steps go to the
                    // list's own Step.
                    if (m_curentDate < m_dateToCheck)
                    {
                        Add(m_actionA);
                        m_actionA.Start();
                    }
                    else
                    {
                        Add(m_actionB);
                        m_actionB.Start();
                    }
                    m_state = State.CheckDone;
                    break;
                }
            case State.CouldntCheck:
                {
                    if (m_requireInternet)
                    {
                        Add(m_actionB);
                        m_actionB.Start();
                    }
                    else
                    {
                        var date = System.DateTime.UtcNow;
                        var lastDate = TimeManager.Get().GetLatestTimeFromInternet();
                        // Offline, actionA needs both the current UTC time and the last saved web
                        // time to be before the date; if either is at or after it, actionB runs.
                        if (date < m_dateToCheck && lastDate < m_dateToCheck)
                        {
                            Add(m_actionA);
                            m_actionA.Start();
                        }
                        else
                        {
                            Add(m_actionB);
                            m_actionB.Start();
                        }

                    }

                    m_state = State.CheckDone;
                    break;
                }
            case State.CheckDone:
                {
                    return base.Step();
                }
        }

        // Returned in the step that chooses a branch, so the list's own stepping begins on the
        // next step.
        return ActionStatus.Started;
    }
}
}
