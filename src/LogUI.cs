/*
 * Forwards every Unity log message to the page's UnityLog script function after calling
 * InitUnityLog once; the object survives scene loads and keeps running in the background.
 */
using UnityEngine;

public class LogUI : MonoBehaviour
{
    public int padding = 10;





    string mMsg = "";
    void Awake()
    {
        Application.ExternalCall("InitUnityLog");
        Application.runInBackground = true;
        DontDestroyOnLoad(this);
        Application.RegisterLogCallback(OnLog);
        Debug.Log("LogGUI Active");
    }
    void OnLog(string log, string st, LogType type)
    {
        mMsg += log + "\n";
        JSLog(log);
    }
    void OnGUI()
    {
    }

    public static void JSLog(string msg)
    {
        Application.ExternalCall("UnityLog", msg);
    }
}
