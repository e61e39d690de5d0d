/*
 * Keeps one persistent Google Mobile Ads banner at the top of the screen. The banner is shown only
 * when the caller has asked for ads and the banner has finished loading. Start creates the banner
 * and begins loading it. The load event marks it ready and re-applies the caller's request, while
 * StartShowingAds and HideAds set the request flag that ShowAds checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

/// <summary>
/// Class Description Summary : 구글 배너 광고 매니저
///
///구글 배너 광고를 앱 맨위에 그리고 동작시키는 스크립트
/// </summary>
public class AdmobMngr : MonoBehaviour
{
    /// <summary>
    /// Set true by StartShowingAds and false by HideAds; ShowAds does nothing while it is false.
    /// </summary>
    bool bUserAvailable = false;
    BannerView bannerGoogle;
    bool bGoogleBannerLoaded = false;
    public static AdmobMngr ins = null;

    // Use this for initialization
    void Awake()
    {
        // A later copy destroys itself, so only the first instance survives scene loads and only
        // one banner is ever created.
        if (ins != null)
        {
            Destroy(gameObject);
            return;
        }
        ins = this;
        DontDestroyOnLoad(transform.gameObject);
    }

    void Start()
    {
        InitGoogleBanner();
    }

    void InitGoogleBanner()
    {
        string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
        bannerGoogle = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Top);
        bannerGoogle.AdLoaded += new EventHandler<EventArgs>(onGoogleBannerLoaded);
        bannerGoogle.LoadAd(createGoogleRequest());
    }

    // Create an ad request.
    AdRequest createGoogleRequest()
    {
        return new AdRequest.Builder().Build();
    }


    void onGoogleBannerLoaded(object sender, EventArgs args)
    {
        bGoogleBannerLoaded = true;
        // HideAds clears bUserAvailable, so the caller's choice is saved here and restored after
        // it; a request made before loading finished is then honoured by ShowAds.
        bool tempAvail = bUserAvailable;
        HideAds();
        bUserAvailable = tempAvail;
        ShowAds();
    }

    void ShowAds()
    {
        if (bUserAvailable == false) return;

        if (bGoogleBannerLoaded)
        {
            bannerGoogle.Show();
            return;
        }
    }

    public void StartShowingAds()
    {
        bUserAvailable = true;
        ShowAds();
    }

    public void HideAds()
    {
        bUserAvailable = false;
        // Before loading there is nothing to hide, but the cleared flag keeps the banner hidden
        // once it loads.
        if (bGoogleBannerLoaded)
        {
            bannerGoogle.Hide();
        }
    }
}
