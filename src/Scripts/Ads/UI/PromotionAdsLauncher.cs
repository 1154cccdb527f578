using System;
using System.Collections;
using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;

namespace Belsavel.Ads.UI
{
    public class PromotionAdsLauncher : MonoBehaviour
    {
        /// <summary>
        /// Returns true when Android reports a launch intent for the package. With launch set, it
        /// also starts that intent. Exceptions are swallowed; if startActivity itself throws, the
        /// result is still true because the intent was found.
        /// </summary>
        public bool CheckAppInstalled(string appHandler, bool launch)
        {
            AndroidJavaObject jo = null;
            try {           
	            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
	            AndroidJavaObject pm = ca.Call<AndroidJavaObject>("getPackageManager");
	            jo = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", appHandler);
                if (launch)
                {
                    ca.Call("startActivity", jo);
                }
            }catch(Exception){}
            return jo != null; 
        }

        public void LaunchOrInstall(string appHandler, string installUrl)
        {
            if (CheckAppInstalled(appHandler, true))
            {
                //do nothing
            }
            else
            {
                // The install URL is opened only when no launch intent exists.
                Application.OpenURL(installUrl);       // If does not exist → Go to market
            }
            
            // The dialog is hidden in both cases, so a Dialog component must sit on this object.
            GetComponent<Dialog>().Hide();
        }
        
        /// <summary>
        /// This will close the play store screen immediately when the launch is pressed
        /// so it is not very user friendly. replaced with LaunchOrInstall method above, but
        /// left here as an example for dev of how this could be done.
        /// </summary>
        
        private bool appExited = false;

        private void OnApplicationPause()
        {
            // Any pause during OpenApp's wait counts as the app having opened.
            appExited = true;
        }

        private IEnumerator OpenApp(string appHandler, string installUrl)
        {
            appExited = false;
            Application.OpenURL(appHandler);

            // The other app has one second to pause this one; otherwise the install URL opens.
            yield return new WaitForSeconds(1);

            if (appExited) 
            {
                appExited = false;
            } 
            else 
            {
                Application.OpenURL(installUrl);
            }

            GetComponent<Dialog>().Hide();
        }
    }
}
