using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//This section should all be server-neutral, and the server-side file should be server-neutral as well.
public class ZenmevelWebServices {
    public static ZenmevelWebServices Instance = new ZenmevelWebServices();
    /// <summary>
    /// Running totals for the whole session; they are never reset here.
    /// </summary>
    public static int LoadedWebServiceWWWs = 0;
    public static int LoadedWebServiceWWWErrors = 0;

    private const string LOCAL_WEBSERVICE_TARGET = "http://localhost:53231/MainTarget.aspx";
    private const string DEPLOYED_WEBSERVICE_TARGET = "http://services.example/GameWebServices/MainTarget.aspx";
    private const bool USE_LOCAL_WEBSERVICE_TARGET = false;
    /// <summary>
    /// Chosen at compile time; it is the default of GameSettings.WebServiceTarget, where requests go.
    /// </summary>
    public const string ACTUAL_WEBSERVICE_TARGET = USE_LOCAL_WEBSERVICE_TARGET ? LOCAL_WEBSERVICE_TARGET : DEPLOYED_WEBSERVICE_TARGET;
    
    private ZenmevelWebServices() { }

    public void InvokeWebService( string ServiceName, List<Pair<string, string>> FormData, ZenmevelHandleWebServiceResultDelegate ResultHandlingDelegate ) {
        // After a thread error no request is sent and the delegate is never called, so callers
        // must not wait on it.
        if ( Game.HasHadPThreadError )
            return;

        // WWW needs a coroutine, so the request is run on a long-lived MonoBehaviour.
        MainCameraLogic.Instance.StartCoroutine( InvokeWebServiceResultInner( ServiceName, FormData, ResultHandlingDelegate ) );
    }

    /// <summary>
    /// This method is used to hook up the coroutine mechanism of the WWW stuff to the delegate you set.
    /// 
    /// It posts the given service name, the game version, and a list of pairs consisting of field names and values,
    /// and hands the response text to the delegate.  Errors are shown to the player in a popup.
    /// </summary>
    private IEnumerator InvokeWebServiceResultInner( string ServiceName, List<Pair<string, string>> FormData, ZenmevelHandleWebServiceResultDelegate ResultHandlingDelegate ) {
        WWWForm form = new WWWForm();
        form.AddField( "ServiceName", ServiceName );
        // Sent on every call before the caller's fields, so a caller field with the same name is
        // added as a second value.
        form.AddField( "GameVersion", Game._GameVersion.ToString() );

        if ( FormData != null ) {
            foreach ( Pair<string, string> formDataEntry in FormData ) {
                form.AddField( formDataEntry.LeftItem, formDataEntry.RightItem );
            }
        }

        using ( WWW wwwInstance = new WWW( Game.Instance.GameSettings != null ? Game.Instance.GameSettings.WebServiceTarget : ACTUAL_WEBSERVICE_TARGET, form ) ) {
            LoadedWebServiceWWWs++;
            // Incremented before the yield and decremented after the popup, so it counts requests
            // still in flight.
            Game.Instance.inProgressWWWCount++;
            yield return wwwInstance;
            
            bool operationSuccessful = true;
            string errorMessage = null;
            try {
                // With no delegate, network errors are neither counted nor shown.
                if ( ResultHandlingDelegate != null ) {
                    if ( wwwInstance.error != null && wwwInstance.error != "" ) {
                        operationSuccessful = false;
                        errorMessage = wwwInstance.error;
                        LoadedWebServiceWWWErrors++;
                    } else
                        ResultHandlingDelegate( wwwInstance.text );
                }
            } catch ( Exception e ) {
                LoadedWebServiceWWWErrors++;
                operationSuccessful = false;
                errorMessage = e.ToString();
                // Only exceptions thrown by the delegate are logged to file; plain network errors
                // only get the popup.
                Configuration.WriteToErrorFile( "WebServiceErrors.txt", "Web Service Error", errorMessage );
            }

            if ( !operationSuccessful )
                Game.Instance.ShowInternalPopup(Language.Current.GetValue("GenericInternetWebServiceErrorHeader"),
                    Language.Current.GetValue("GenericInternetWebServiceErrorText") + "\n\n" + errorMessage);
            Game.Instance.inProgressWWWCount--;
        }
    }
}
