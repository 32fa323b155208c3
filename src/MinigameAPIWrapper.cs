/*
 * Bootstraps a minigame API held in a separately downloaded assembly and exposes its four
 * services. Start creates the service wrappers, and init stores the callbacks and asks the hosting
 * page for API data. Before the API is ready, listenAllFlash turns an apiData message carrying
 * three URLs into an assembly download and queues every other message. Once onAssemblyLoaded has
 * built the API instance and wrapperOnApiInit reports success, the queue and each new message go
 * to the API's jsManager. A site lock button is drawn in OnGUI once its flag is set.
 */
using UnityEngine;
using System;
using System.Collections;

public class MinigameAPIWrapper : MonoBehaviour {
    protected string __messageString = "Waiting for assembly";
    /// <summary>
    /// Page messages that arrive before the API is ready; starts with 20 slots and doubles when
    /// full, with __numBrainQueue counting the used slots.
    /// </summary>
    private string[] __brainQueue = new string[20];
    private string __version = "2_2_1";
    private string __apiUrl;
    private string __apiConfigUrl;
    private string __gameConfigUrl;
    private ArrayList __callbacksToRegister;
    private MinigameAPIClasses.apiInitDelegate __apiInitCallback;
    private AssemblyLoader __loader; 
    private DLLHelper __dllHelper;
    
    private DataStorageService __dataStorageService;
    private GameService __gameService;
    private MetagameService __metagameService;
    private UserService __userService;
    
    private object __apiInstance;
    private bool __isApiInited = false;
    
    private int __numBrainQueue = 0;
    
    //siteLock
    private int __siteLockWidth;
    private int __siteLockHeight;
    private string __siteLockText;
    private string __siteLockRedirectUrl;
    private bool __failedSiteLockCheck = false;
    private Texture2D __siteLockTexture;
    private GUIStyle __siteLockStyle;
    
    public DataStorageService dataStorageService { get { return __dataStorageService; } }
    public GameService gameService { get { return __gameService; } }
    public MetagameService metagameService { get { return __metagameService; } }
    public UserService userService { get { return __userService; } }
    
    public void Start() {
        __dataStorageService = new DataStorageService();
        __gameService = new GameService();
        __metagameService = new MetagameService();
        __userService = new UserService();
        __failedSiteLockCheck = false;
    }
    
    /// <summary>
    /// Application.ExternalCall invokes the page's GetAPIData script function; loading goes on only
    /// when an apiData message arrives through listenAllFlash.
    /// </summary>
    public void init(ArrayList callbacksToRegister, MinigameAPIClasses.apiInitDelegate apiInitCallback) {
        UnityEngine.Debug.Log("api wrapper v" + __version + ": init()");
        __callbacksToRegister = callbacksToRegister;
        __apiInitCallback = apiInitCallback;
        Application.ExternalCall("GetAPIData");
    }

    /// <summary>
    /// Adds the loader to this game object and starts the assembly download, unless the API URL is
    /// empty, in which case nothing further happens.
    /// </summary>
    private void onGetAPIData() {
        gameObject.AddComponent<AssemblyLoader>();
        __loader = gameObject.GetComponent<AssemblyLoader>();

        if (__apiUrl != "") {
            __messageString = "Loading assembly: " + __apiUrl;
            __loader.load(__apiUrl, onAssemblyLoaded);
        }
    }

    private void onAssemblyLoaded(System.Reflection.Assembly loadedAssembly, string err) {
        if (loadedAssembly != null) {
            UnityEngine.Debug.Log("successfully loaded assembly at " + __apiUrl);
            __messageString = "Successfully loaded assembly at " + __apiUrl + "\n";
            
            // Helper, API instance and services are set up in this order because every service
            // init reads its field from this instance, which is given the wrapper, both config
            // URLs, the registered callbacks and wrapperOnApiInit.
            __dllHelper = new DLLHelper();
            __dllHelper.init(loadedAssembly);
            
            __apiInstance = __dllHelper.createInstance("MinigameAPI");
            __dllHelper.callMethod(__apiInstance, "MinigameAPI", "init", new object[] { this, __apiConfigUrl, __gameConfigUrl, __callbacksToRegister, new MinigameAPIClasses.apiInitDelegate(wrapperOnApiInit)});
            
            __dataStorageService.init(__apiInstance, __dllHelper);
            __gameService.init(__apiInstance, __dllHelper);
            __metagameService.init(__apiInstance, __dllHelper);
            __userService.init(__apiInstance, __dllHelper);
        } else {
            __messageString = "Failed to load assembly at " + __apiUrl;
        }
    }

    /// <summary>
    /// Any error text other than that exact failure string, null included, counts as success. The
    /// caller's callback receives the text either way, after queued messages have been handed on.
    /// </summary>
    private void wrapperOnApiInit(string err) {
        if (err != "Minigame api init failed") {
            __isApiInited = true;
            // hand on what the page sent before: the last queued message goes as the current one
            if (__numBrainQueue > 0)
                listenAllFlash(__brainQueue[--__numBrainQueue]);
        }
        __apiInitCallback(err);
    }

    /// <summary>
    /// Handles a "type|data" message. Example: "apiData|a|b|c" gives index 7, msgType "apiData" and
    /// msgData "a|b|c", which splits into the API, API config and game config URLs. A message
    /// ending in the separator leaves msgData null.
    /// </summary>
    public void listenAllFlash(string typedatas) {
        if (__isApiInited == false) {
            string msgType;
            string msgData = null;
            int index = typedatas.IndexOf("|", 0);
            msgType = typedatas.Substring(0, index);

            if (index != typedatas.Length - 1) {
                msgData = typedatas.Substring(index + 1, typedatas.Length - index - 1);
            }

            if (msgType == "apiData") {
                string[] dataSplit = msgData.Split("|".ToCharArray());
                // Exactly three parts are required; any other count reports init failure with the
                // same string wrapperOnApiInit checks for.
                if (dataSplit.Length == 3) {
                    __apiUrl = dataSplit[0];
                    __apiConfigUrl = dataSplit[1];
                    __gameConfigUrl = dataSplit[2];
                    UnityEngine.Debug.Log("Received apiData: " + __apiUrl + " " + __apiConfigUrl + " " + __gameConfigUrl);
                    onGetAPIData();
                }
                else {
                    UnityEngine.Debug.Log("Error retrieving API data from page! Expected 3 params, received " + dataSplit.Length);
                    __apiInitCallback("Minigame api init failed");
                }
            } else {
                UnityEngine.Debug.Log("adding to wrapper queue -- typedatas: " + typedatas);
                if (__numBrainQueue == __brainQueue.Length)
                    Array.Resize(ref __brainQueue, 2 * __brainQueue.Length);
                __brainQueue[__numBrainQueue] = typedatas;
                __numBrainQueue ++;
            }
        } else {
            object jsManager = __dllHelper.getField(__apiInstance, "MinigameAPI", "jsManager");

            // Queued messages go out before the current one and the queue is emptied, so messages
            // that arrived before init keep their order.
            for(int i=0; i<__numBrainQueue; i++){
                UnityEngine.Debug.Log("dispatching wrapper queue  typdatas: " + __brainQueue[i]);
                __dllHelper.callMethod(jsManager, "ClientJSManager", "receiveMessageFromBrain", new object[] { __brainQueue[i] });
            }

            __numBrainQueue = 0;
            UnityEngine.Debug.Log("MinigameAPIWrapper listenAllFlash() typedatas: " + typedatas);
            __dllHelper.callMethod(jsManager, "ClientJSManager", "receiveMessageFromBrain", new object[] { typedatas });
        }
    }

    /// <summary>
    /// Expects six strings: width, height, message text, redirect URL, background colour and text
    /// colour, the colours as hex with an optional 0x prefix. Builds a one-colour texture of that
    /// size and a centred text style, then sets the flag OnGUI checks.
    /// </summary>
    private void failedSiteLockCheck(string[] parms) {
        __siteLockWidth = Convert.ToInt32(parms[0]);
        __siteLockHeight = Convert.ToInt32(parms[1]);
        __siteLockText = parms[2];
        __siteLockRedirectUrl = parms[3];
        __failedSiteLockCheck = true;

        parms[4] = parms[4].Replace("0x", "");
        parms[5] = parms[5].Replace("0x", "");
        Color cFText = HexToRGB(Int32.Parse(parms[5], System.Globalization.NumberStyles.HexNumber));
        Color cBackground = HexToRGB(Int32.Parse(parms[4], System.Globalization.NumberStyles.HexNumber));
        __siteLockTexture = new Texture2D(__siteLockWidth,__siteLockHeight, TextureFormat.ARGB32, false);
        // Every pixel gets the background colour; Apply uploads the changes, without which the
        // texture would not show them.
        for(int i = 0; i < __siteLockTexture.width; i++) {
            for(int j = 0; j < __siteLockTexture.height; j++) {
                __siteLockTexture.SetPixel(i, j, cBackground);
            }
        }

        __siteLockTexture.Apply(); 

        __siteLockStyle = new GUIStyle();
        __siteLockStyle.normal.background = __siteLockTexture;
        __siteLockStyle.normal.textColor = cFText;
        __siteLockStyle.alignment = TextAnchor.MiddleCenter;
    }

    //just show the siteLock info. no need to flood the console with debugs
    void OnGUI() {
        // The button covers the top-left width-by-height area; clicking it opens the redirect URL.
        if(__failedSiteLockCheck) {
            Rect rectWindow1 = new Rect(0f, 0f, (float)__siteLockWidth, (float)__siteLockHeight);            
            if(GUI.Button(rectWindow1, __siteLockText, __siteLockStyle)) {		
                Application.OpenURL(__siteLockRedirectUrl);
            }

        }
    }

    /// <summary>
    /// Reads 0xRRGGBB into an opaque colour; for example 0x336699 gives r 51/255 = 0.2, g 102/255 =
    /// 0.4 and b 153/255 = 0.6. Bits above the low 24 are ignored.
    /// </summary>
    private Color HexToRGB(int pColor) {
        Color nc;
        nc.r = ((pColor & 0xff0000) >> 0x10) / 255.0f;
        nc.g = ((pColor & 0xff00) >> 8) / 255.0f;
        nc.b = (pColor & 0xff) / 255.0f;
        nc.a = 1f;
        return nc;
    }
    
}
