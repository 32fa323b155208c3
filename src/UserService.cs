/*
 * Fetches the user's name and id from the user service inside the loaded API assembly. init reads
 * that object from the API instance's userService field; the getters then invoke same-named
 * methods on it by reflection, with results coming back only through the given callbacks.
 */
using System;
using UnityEngine;

public class UserService
{
    private DLLHelper __dllHelper;
    private object __userServiceInstance;
    
    public UserService() {
    }

    public void init(System.Object apiInstance, DLLHelper dllHelper) {
        __dllHelper = dllHelper;
        __userServiceInstance = __dllHelper.getField(apiInstance, "MinigameAPI", "userService");
    }

    public void getUsername(MinigameAPIClasses.usernameDelegate usernameCallback) {        
        __dllHelper.callMethod(__userServiceInstance, "UserService", "getUsername",
            new object[] { usernameCallback });
    }

    public void getUserId(MinigameAPIClasses.userIdDelegate userIdCallback) {        
        __dllHelper.callMethod(__userServiceInstance, "UserService", "getUserId",
            new object[] { userIdCallback });
    }
}
