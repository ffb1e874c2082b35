/*
 * Runs work outside the normal script flow through one persistent component created on first use.
 * Callers register functions that run on every Update, FixedUpdate or LateUpdate until they return
 * false. They can also schedule one-shot actions for the next frame, after a delay or after
 * another coroutine ends. Looping actions can run on background threads kept in a static table by
 * key. Delayed actions return a handle whose Cancel flag is checked once the wait ends. Quitting
 * the application cancels every background job.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class ThreadedDelegate : MonoBehaviour
{
    /// <summary>
    /// The constructor starts the thread at once. Run calls the action over and over, not just
    /// once, until Cancel. A throwing action is logged and called again, and Cancel takes effect
    /// only after the current call returns.
    /// </summary>
    public class ThreadedJob
    {
        public Thread thread;
        public bool stopped;
        public Action action;

        public ThreadedJob(Action action)
        {
            stopped = false;
            this.action = action;
            thread = new Thread(Run);
            thread.Start();
        }

        public void Cancel()
        {
            stopped = true;
        }

        private void Run()
        {
            while (!stopped)
            {
                try
                {
                    if (null != this.action)
                    {
                        this.action();
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e);
                }
            }
        }
    }

    /// <summary>
    /// Cancel only sets the flag; the coroutine still waits out its time and then skips the action.
    /// </summary>
    public class CancelableRoutine
    {
        public bool canceled { get; set; }
        public Coroutine routine { get; set; }
        public Action action { get; set; }
        public float duration { get; set; }

        public void Cancel()
        {
            canceled = true;
        }
    }

    private static ThreadedDelegate mInstance = null;

    /// <summary>
    /// Static, so jobs outlive the component; one job per caller-chosen key.
    /// </summary>
    private static Dictionary<string, ThreadedJob> jobs = new Dictionary<string, ThreadedJob>();
    /// <summary>
    /// Each function here runs once per matching Unity callback until it returns false or throws.
    /// </summary>
    private List<Func<bool>> functions = new List<Func<bool>>();
    private List<Func<bool>> fixedFunctions = new List<Func<bool>>();
    private List<Func<bool>> lateFunctions = new List<Func<bool>>();

    /// <summary>
    /// Creates a GameObject that survives scene loads on first access, so the first call must come
    /// from Unity's main thread.
    /// </summary>
    public static ThreadedDelegate Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameObject("ThreadedDelegate").AddComponent<ThreadedDelegate>();
                DontDestroyOnLoad(mInstance.gameObject);
            }

            return mInstance;
        }
    }

    void Update()
    {
        // The list is walked from the end so RemoveAt does not shift unvisited items. A function
        // added during the walk lands past the current index and first runs on the next frame.
        for (var index = functions.Count - 1; index >= 0; --index)
        {
            // Returning true keeps the function for the next frame. Returning false, or throwing,
            // removes it.
            if (!Call(functions[index]))
            {
                functions.RemoveAt(index);
            }
        }
    }

    void FixedUpdate()
    {
        for (var index = fixedFunctions.Count - 1; index >= 0; --index)
        {
            if (!Call(fixedFunctions[index]))
            {
                fixedFunctions.RemoveAt(index);
            }
        }
    }

    void LateUpdate()
    {
        for (var index = lateFunctions.Count - 1; index >= 0; --index)
        {
            if (!Call(lateFunctions[index]))
            {
                lateFunctions.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Calls a per-frame function. One that throws is logged and counts as done, so it is removed
    /// and the walk goes on to the others.
    /// </summary>
    static bool Call(Func<bool> function)
    {
        try
        {
            return function();
        }
        catch (Exception e)
        {
            Logger.LogError(e);
            return false;
        }
    }

    void OnDestroy()
    {
    }

    void OnApplicationQuit()
    {
        // Each thread stops once its current action call returns.
        foreach (var job in jobs)
        {
            job.Value.Cancel();
        }
    }

    /// <summary>
    /// The function is called on the next Update, not now.
    /// </summary>
    public static void ExecuteUpdateLoop(Func<bool> function)
    {
        Instance.functions.Add(function);
    }

    public static void ExecuteFixedUpdateLoop(Func<bool> function)
    {
        Instance.fixedFunctions.Add(function);
    }

    public static void ExecuteLateUpdateLoop(Func<bool> function)
    {
        Instance.lateFunctions.Add(function);
    }

    public static void ExecuteAfterRoutine(Coroutine waitRoutine, Action action)
    {
        Instance.StartCoroutine(Instance.WaitRoutine(waitRoutine, action));
    }

    public static CancelableRoutine ExecuteNextFrame(Action action)
    {
        CancelableRoutine routine = new CancelableRoutine
        {
            canceled = false,
            action = action
        };

        // The coroutine is started by name, so the string must match the method. It runs up to its
        // first yield before this returns, so the handle is filled in before the action can run.
        routine.routine = Instance.StartCoroutine("NextFrameRoutine", routine);

        return routine;
    }

    public static CancelableRoutine ExecuteDelayed(float waitDuration, Action action)
    {
        CancelableRoutine routine = new CancelableRoutine
        {
            canceled = false,
            action = action,
            duration = waitDuration
        };

        // Started by name like NextFrameRoutine; the string must match the method Routine.
        routine.routine = Instance.StartCoroutine("Routine", routine);

        return routine;
    }

    public static ThreadedJob AddThreadedJob(string key, Action action)
    {
        // A repeated key returns the job already running; the new action is ignored and no thread
        // starts.
        if (jobs.ContainsKey(key))
        {
            return jobs[key];
        }

        jobs.Add(key, new ThreadedJob(action));
        return jobs[key];
    }

    public static void StopThreadedJob(string key)
    {
        if (jobs.ContainsKey(key))
        {
            // The entry stays in the table, so a later AddThreadedJob with this key returns the
            // canceled job and starts nothing.
            jobs[key].Cancel();
        }
    }

    private IEnumerator Routine(CancelableRoutine routine)
    {
        // WaitForSeconds counts scaled game time, so a time scale of 0 holds the action back.
        yield return new WaitForSeconds(routine.duration);

        if (!routine.canceled)
        {
            try
            {
                if (null != routine.action)
                {
                    routine.action();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }
    }

    private IEnumerator NextFrameRoutine(CancelableRoutine routine)
    {
        // Resumes on the next frame, after that frame's Update.
        yield return null;

        if (!routine.canceled)
        {
            try
            {
                if (null != routine.action)
                {
                    routine.action();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }
    }

    private IEnumerator WaitRoutine(Coroutine waitRoutine, Action action)
    {
        // Resumes only once the given coroutine has finished. The action is neither null-checked
        // nor wrapped in a catch here.
        yield return waitRoutine;
        action();
    }
}
