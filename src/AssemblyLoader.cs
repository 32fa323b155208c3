/*
 * Downloads a URL and loads its bytes as an assembly, reporting through a callback. load starts
 * the request and a coroutine on this component, which waits for the download to finish before
 * loading.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class AssemblyLoader : MonoBehaviour
{
    
    public delegate void loadAssemblyDelegate(Assembly data, string err);
    
    public AssemblyLoader() {
    }

    public void load(string url, loadAssemblyDelegate callback) {
        WWW www = new WWW(url);
        UnityEngine.Debug.Log("load: " + url);
        StartCoroutine(WaitForLoad(www, callback));
    }
    
    private IEnumerator WaitForLoad(WWW www, loadAssemblyDelegate callback) {
        yield return www;
        
        Assembly assembly = null;
        string err = null;
        
        if (www.error == null && www.bytes != null) {
            try {
                assembly = Assembly.Load(www.bytes);
            }
            catch (Exception e) {
                err = e.ToString();
            }
        } else {
            err = www.error;
        }              
        // Disposed before the callback runs, so the callback gets only the assembly or an error
        // text, not the download itself.
        www.Dispose();
        callback(assembly, err);
    }
}
