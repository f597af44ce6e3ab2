/*
 * Implements the Java ImpressionListener interface for Android. When Java reports an impression,
 * the call is passed to the NativeAd's NativeAdWillLogImpression handler on the main thread.
 */
using UnityEngine;

namespace AudienceNetwork
{
    internal class NativeAdBridgeImpressionListenerProxy: AndroidJavaProxy
    {
        private NativeAd nativeAd;
        private AndroidJavaObject bridgedNativeAd;

        public NativeAdBridgeImpressionListenerProxy(NativeAd nativeAd,
                                                     AndroidJavaObject bridgedNativeAd) :
            base("com.facebook.ads.ImpressionListener")
        {
            this.nativeAd = nativeAd;
            this.bridgedNativeAd = bridgedNativeAd;
        }

        /// <summary>
        /// AndroidJavaProxy matches this method to the Java interface method by name. The handler
        /// is run through executeOnMainThread, not directly on the calling Java thread.
        /// </summary>
        void onLoggingImpression(AndroidJavaObject ad)
        {
            nativeAd.executeOnMainThread(() =>
            {
                // Checked because the handler may not be assigned.
                if (nativeAd.NativeAdWillLogImpression != null)
                {
                    nativeAd.NativeAdWillLogImpression();
                }
            });
        }
    }
}
