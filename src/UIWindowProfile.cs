/*
 * Profile window showing the player's rank image, rank name, star count and stats tab, with
 * Facebook login and logout buttons. Login and logout run as promise chains on
 * Game.facebookClient; on completion UpdateView decides which button to show, and a successful
 * login uploads the current game data through API.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;


public class UIWindowProfile : UIWindow
{
	[ SerializeField ] private Button _facebookLoginButton   = null;
	[ SerializeField ] private Button _facebookLogoutButton  = null;
	[ SerializeField ] protected Button _backButton2 = null;
	[ SerializeField ] protected Button _backButton3 = null;
    [SerializeField] private Image _rankimage = null;
    [SerializeField] private Text _rankName = null;
    [SerializeField] private Text _stars = null;
    [SerializeField] private UIWindowProfileTab_Stats infoTab = null;

    protected override void OnInitialize()
	{
        base.OnInitialize();
        _facebookLoginButton .onClick.AddListener( FacebookLogin );
		_facebookLogoutButton.onClick.AddListener( FacebookLogout );
		// The extra back buttons are optional and skipped when not assigned.
		if( _backButton2 != null ) _backButton2.onClick.AddListener( OnBackClick );
		if( _backButton3 != null ) _backButton3.onClick.AddListener( OnBackClick );
        UpdateView();

	}

	private void FacebookLogin()
	{
        Game.facebookClient.Login()
			.Then( () =>
			{
                UpdateView();
				Game.analyticsHelper.SendEvent( new AnalyticsEvent( "facebook_login" ) );
				Game.Send( new GameRecord( GameRecordType.None, "facebook_login" ) );
				// After a successful login the current game data is put to the server via API.
				API.instance.putGameData( Game.data ).Execute();
			} )
			.Catch( ex =>
			{
				// Login failures are only logged, so the buttons keep their previous state.
				Debug.LogError( ex.Message );
			} )
			.Done();
	}

	private void FacebookLogout()
	{
		// Wraps game data to JSON, unwraps it and wraps it again, logging both strings before
		// logout starts.
		string json = GameDataJson.Wrap( Game.data );
		Debug.Log( json );

		var data = GameDataJson.Unwrap( json );
		Debug.Log( GameDataJson.Wrap( data ) );

		Game.facebookClient.Logout()
            .Then( () => {
                _facebookLoginButton.gameObject.SetActive(true);
                Game.Send(new GameRecord(GameRecordType.None, "facebook_logout"));
                Game.analyticsHelper.SendEvent(new AnalyticsEvent("facebook_logout") );
                        UpdateView();
            } )
            .Catch( ex =>
            {
                Debug.LogError( ex.Message );
                // A failure still refreshes the buttons so they match the actual login state.
                UpdateView();
            } )
            .Done();
	}

    void UpdateView()
    {
        // Logout is shown only when components are initialised, data is ready, the SDK reports a
        // login and a Facebook id is stored; any missing condition shows login instead.
        if (Game.componentsInited && Game.DataIsReady && FB.IsLoggedIn && !String.IsNullOrEmpty(Game.data.facebookData.id))
        {
            _facebookLoginButton.gameObject.SetActive(false);
            _facebookLogoutButton.gameObject.SetActive(true);
        }
        else
        {
            _facebookLoginButton.gameObject.SetActive(true);
            _facebookLogoutButton.gameObject.SetActive(false);
        }
    }

    protected override void OnShowing()
    {
        // A rank value of 0 maps straight to index 0; otherwise the decrypted rank value indexes
        // the ranks list.
        int index = (int)Game.data.earnedRanks == 0 ? 
            0 : 
            Game.data.earnedRanks.GetDecrypted();

        _rankimage.sprite = SpriteHolder.GetSprite(Config<RanksConfig>.instance.ranks[index].name );
        _rankName.text = STRING.Get(Config<RanksConfig>.instance.ranks[index].name);
        _stars.text = Game.data.stars.ToString();
        infoTab.Show();

        if (Game.componentsInited && Game.DataIsReady && FB.IsLoggedIn && !String.IsNullOrEmpty(Game.data.facebookData.id))
        {
            // Refreshes stored Facebook data under the same conditions as UpdateView; errors are
            // only logged.
            Game.facebookClient.UpdateFacebookData()
                .Then(() => {
                })
                .Catch(exception => {
                    Debug.Log("facebook error" + exception);
                });
        }
        
        base.OnShowing();
    }
}
