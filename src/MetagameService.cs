/*
 * Reports game and level progress and free-form events to the metagame service inside the loaded
 * API assembly. init takes the object from the API instance's metagameService field; every other
 * method invokes the same-named method on it by reflection, so init must come first.
 */
using System;
using UnityEngine;

public class MetagameService
{
    private DLLHelper __dllHelper;
    private object __metagameServiceInstance;
    
    public MetagameService() {
    }

    public void init(System.Object apiInstance, DLLHelper dllHelper) {
        __dllHelper = dllHelper;
        __metagameServiceInstance = __dllHelper.getField(apiInstance, "MinigameAPI", "metagameService");
    }

    /// <summary>
    /// Level and score travel as boxed floats in an argument array, in the order level then score,
    /// the same for all four progress calls.
    /// </summary>
    public void startGame(float pLevel, float pScore) {
        __dllHelper.callMethod(__metagameServiceInstance, "MetagameService", "startGame",
            new object[] { pLevel, pScore });
    }
    
    public void endGame(float pLevel, float pScore) {
        __dllHelper.callMethod(__metagameServiceInstance, "MetagameService", "endGame",
            new object[] { pLevel, pScore });
    }
    
    public void startLevel(float pLevel, float pScore) {
        __dllHelper.callMethod(__metagameServiceInstance, "MetagameService", "startLevel",
            new object[] { pLevel, pScore });
    }
    
    public void endLevel(float pLevel, float pScore) {
        __dllHelper.callMethod(__metagameServiceInstance, "MetagameService", "endLevel",
            new object[] { pLevel, pScore });
    }

    public void submitGameEvent(string pEvent) {
        __dllHelper.callMethod(__metagameServiceInstance, "MetagameService", "submitGameEvent",
            new object[] { pEvent });
    }
}
