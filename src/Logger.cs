/*
 * Sends log lines as UDP broadcasts to the local subnet on port 11245, both from its own static
 * Log methods and from whatever Unity's log callback reports. Inspector flags are copied into
 * toggleValues in Awake and restored from there in OnEnable, because OnDisable clears them. With
 * releaseMode off, OnEnable disables the component at once, which unhooks the callback and turns
 * broadcasting off. The static methods create a Logger on a new GameObject when none exists, and
 * its defaults leave releaseMode off.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using UnityEngine;

public class Logger : MonoBehaviour
{
    public bool editor = true;
    public bool standalone = true;
    public bool android;
    public bool ios;
    public bool webplayer;

    public bool udpBroadcast;

    public const int udpPort = 11245;

    public bool releaseMode;

    private bool[] toggleValues;

    private static string device;

    static Logger mInstance = null;

    static bool logToggle = false;

    void Awake()
    {
        // Removing before adding keeps a single subscription even though Awake and OnEnable both
        // register the same handler.
        Application.logMessageReceived -= LogCallback;
        Application.logMessageReceived += LogCallback;
        mInstance = this;
        device = SystemInfo.deviceName;
        if (String.IsNullOrEmpty(device) || device == "<unknown>")
        {
            device = SystemInfo.deviceModel;
        }

        toggleValues = new bool[] { editor, standalone, android, ios, webplayer, udpBroadcast, releaseMode };
    }

    void OnEnable()
    {
        Application.logMessageReceived -= LogCallback;
        Application.logMessageReceived += LogCallback;
        editor = toggleValues[0];
        standalone = toggleValues[1];
        android = toggleValues[2];
        ios = toggleValues[3];
        webplayer = toggleValues[4];
        udpBroadcast = toggleValues[5];
        releaseMode = toggleValues[6];

        if (!releaseMode)
        {
            // Setting enabled to false calls OnDisable right away, so a non-release Logger ends
            // with udpBroadcast false and no callback.
            enabled = false;
        }
    }

    void OnDisable()
    {
        Application.logMessageReceived -= LogCallback;
        editor = false;
        standalone = false;
        android = false;
        ios = false;
        webplayer = false;
        udpBroadcast = false;
    }

    static string LocalIPAddress()
    {
        IPHostEntry host;
        string localIP = "";
        host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (IPAddress ip in host.AddressList)
        {
            // Takes the first IPv4 address the host name resolves to; with none, the empty string
            // is returned.
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                localIP = ip.ToString();
                break;
            }
        }
        return localIP;
    }

    void LogCallback(string condition, string stackTrace, LogType type)
    {
        // Log, LogWarning and LogError set this before passing their message to Debug and clear
        // it after. The callback skips that one echo because those methods already broadcast it
        // themselves.
        if (logToggle)
        {
            logToggle = false;
            return;
        }

        if (type == LogType.Error || type == LogType.Exception)
        {
            // Errors and exceptions carry their stack trace after a newline; other types send the
            // message alone.
            LogUDP(condition + '\n' + stackTrace, type);
        }
        else
        {
            LogUDP(condition, type);
        }
    }

    public static void Log(object log, UnityEngine.Object context = null)
    {
        logToggle = true;
        if (mInstance == null) {
            mInstance = new GameObject("Logger").AddComponent<Logger>();
        }

        // The Unity console receives the message only when the android flag is set; the broadcast
        // below happens either way, subject to udpBroadcast.
        if (mInstance.android)
            Debug.Log(log, context);
        logToggle = false;

        LogUDP(log, LogType.Log);
    }

    public static void LogWarning(object log, UnityEngine.Object context = null)
    {
        logToggle = true;
        if (mInstance == null)
        {
            mInstance = new GameObject("Logger").AddComponent<Logger>();
        }

        if (mInstance.android)
            Debug.LogWarning(log, context);
        logToggle = false;

        LogUDP(log, LogType.Warning);
    }

    public static void LogError(object log, UnityEngine.Object context = null)
    {
        logToggle = true;
        if (mInstance == null)
        {
            mInstance = new GameObject("Logger").AddComponent<Logger>();
        }

        if (mInstance.android)
            Debug.LogError(log, context);
        logToggle = false;

        LogUDP(log, LogType.Error);
    }

    public static void LogUDP(object log, LogType type = LogType.Log)
    {
        // mInstance must exist before this runs, as the Log methods ensure; the flag is read on
        // the caller's thread, the message is built on the worker.
        if (mInstance.udpBroadcast)
        {
            // Runs on a thread pool thread so the DNS lookup and the send stay off the caller's
            // thread. Every failure is swallowed, and the socket is closed either way.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    using Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    sock.EnableBroadcast = true;
                    // ASCII encoding turns non-ASCII characters into '?'.
                    byte[] bytes = Encoding.ASCII.GetBytes(device + ": " + type + ": " + log);
                    string ip = LocalIPAddress();
                    // Keeps the first three octets and sets the last to 255, so a.b.c.d broadcasts
                    // to a.b.c.255; an empty address leaves one element, arr[1] throws, and
                    // nothing is sent.
                    string[] arr = ip.Split('.');
                    ip = String.Empty;
                    for (int i = 0; i < 3; i++)
                    {
                        ip += arr[i] + ".";
                    }
                    ip += "255";
                    IPAddress broadcast = IPAddress.Parse(ip);
                    IPEndPoint sender = new IPEndPoint(broadcast, udpPort);
                    sock.SendTo(bytes, sender);
                }
                catch
                {
                }
            });
        }
    }
}
