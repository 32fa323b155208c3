/*
 * Lazily builds one shared material from inline shader source that draws vertex colours with alpha
 * blending, no depth writes and no culling; UseLineMaterial binds it for immediate-mode drawing.
 */
using UnityEngine;

public class GLUtil {
    static Material cLineMaterial = null;
    public static Material LineMaterial{
    	get {
    		// Unity's object test also rebuilds the material if it was destroyed.
    		if(!cLineMaterial){
    			cLineMaterial = new Material( 
			        "Shader \"Lines/Colored Blended\" {" +
			        "SubShader { Pass { " +
			        "   Blend SrcAlpha OneMinusSrcAlpha " +
			        "   ZWrite Off Cull Off Fog { Mode Off } " +
			        "   BindChannels {" +
			        "      Bind \"vertex\", vertex Bind \"color\", color }" +
			        "} } }" );
				cLineMaterial.hideFlags = HideFlags.HideAndDontSave;
				cLineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
    		}
    		return cLineMaterial;
    	}
    }

    public static void UseLineMaterial() {
        LineMaterial.SetPass (0);
    }
}
