/*
 * Forwards game calls for asset path and volume to the object held in the API instance's
 * gameService field, invoking methods of the same names by reflection. init has to run before any
 * of them, since it supplies both the helper and the target object.
 */
using System;
using UnityEngine;

public class GameService
{
    private DLLHelper __dllHelper;
    private object __gameServiceInstance;
    
    public GameService() {
    }

    public void init(System.Object apiInstance, DLLHelper dllHelper) {
        __dllHelper = dllHelper;
        __gameServiceInstance = __dllHelper.getField(apiInstance, "MinigameAPI", "gameService");
    }

    public void getAssetPath(MinigameAPIClasses.assetPathDelegate callback) {
        __dllHelper.callMethod(__gameServiceInstance, "GameService", "getAssetPath",
            new object[] { callback });
    }
    
    public void getVolume() {
        __dllHelper.callMethod(__gameServiceInstance, "GameService", "getVolume",
            new object[0]);
    }
    
    public void notifySiteThatGameVolumeHasChanged(float volume) {
        __dllHelper.callMethod(__gameServiceInstance, "GameService", "notifySiteThatGameVolumeHasChanged",
            new object[] { volume });
    }
}
