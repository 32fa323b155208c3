/*
 * Builds a resource address: in the editor a file URL under games/<outputFolder> beside the
 * project, otherwise relative to Application.dataPath.
 */
using UnityEngine;


public class PathUtil
{
    public static string ToURL(string relativePath)
    {
        if (Application.isEditor)
        {
            return "file://" + Application.dataPath + "/../games/" + ResourceMgr.Inst.publishData.outputFolder + "/" + relativePath;
        }
        return Application.dataPath + "/" + relativePath;
    }
}
