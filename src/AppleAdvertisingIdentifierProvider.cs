/*
 * Gets the iOS advertising identifier from a native getIdfa function linked into the player and
 * completes the callback synchronously.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

 public class AppleAdvertisingIdentifierProvider : IAdvertisingIdentifierProvider
 {
     private const string ProviderName = "Apple";

     public void GetIdentifier(Action<AdvertisingIdentifier> onComplete)
     {
         onComplete(new AdvertisingIdentifier(ProviderName, GetAppleIdentifier()));
     }

     /// <summary>
     /// "__Internal" binds to a function statically linked into the iOS build.
     /// </summary>
     [DllImport("__Internal")]
     private static extern string getIdfa();

     private static string GetAppleIdentifier()
     {
         try
         {
             return getIdfa();
         }
         catch (Exception exception)
         {
             Debug.LogException(exception);
             return null;
         }
     }
 }
