/*
 * Forwards data storage calls to a service object inside the loaded API assembly. init reads that
 * object from the API instance's dataStorageService field; storeData and retrieveData then invoke
 * the same-named methods on it by reflection, passing the callbacks through, so init must come
 * first.
 */
using System;
using UnityEngine;

public class DataStorageService
{
    private DLLHelper __dllHelper;
    private object __dataStorageServiceInstance;
    
    public DataStorageService() {
    }

    public void init(System.Object apiInstance, DLLHelper dllHelper) {
        __dllHelper = dllHelper;
        __dataStorageServiceInstance = __dllHelper.getField(apiInstance, "MinigameAPI", "dataStorageService");
    }

    public void storeData(string data, MinigameAPIClasses.storeDataDelegate callback) {
        __dllHelper.callMethod(__dataStorageServiceInstance, "DataStorageService", "storeData",
            new object[] { data, callback });
    }

    public void retrieveData(MinigameAPIClasses.retrieveDataDelegate callback) {        
        __dllHelper.callMethod(__dataStorageServiceInstance, "DataStorageService", "retrieveData",
            new object[] { callback });
    }
}
