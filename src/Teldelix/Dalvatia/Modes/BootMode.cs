/*
 * Boots the app. It loads the Master asset group, runs a chain of setup steps, then hands over to
 * the menu once the store reports back. OnAssetsLoaded registers the loading view, initializes
 * LocalyticsManager and builds a FlowController with audio, device canvas, cast canvas, locale and
 * notification steps. When the flow completes, the mode is marked ready and the store is
 * initialized. Whichever store event arrives first, loaded or failed, switches to MenuMode. If the
 * flow fails, the mode is marked failed instead.
 */
using UnityEngine;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI;
using Teldelix.Combustion.Input;
using Teldelix.Combustion;

using Teldelix.Combustion.Modes;
using Teldelix.Combustion.Utilities;

using Teldelix.Combustion.Flow;
using Teldelix.Dalvatia.Flow;

namespace Teldelix.Dalvatia.Modes
{
	internal sealed class BootMode : Mode
	{
		/// <summary>
		/// Set only in OnAssetsLoaded. OnDispose dereferences it without a null check, so disposal
		/// assumes the assets have loaded.
		/// </summary>
		private FlowController	_bootFlow 	= null;
		private AssetGroup		_masterGroup = null;

		protected override void OnDispose()
		{
			this._bootFlow.Completed	-= this.OnFlowCompleted;
			this._bootFlow.Failed		-= this.OnFlowFailed;
			this._bootFlow.Dispose();
		}

		public override void LoadAssets(params object[] args)
		{
			this._masterGroup = SingletonMonoBehaviour<GameController>.Instance.AssetManager.GetAssetGroup( "Master" );

            // Resources loaded into the Master group before the boot flow exists. OnAssetsLoaded
            // reads VIEW_LOADING from this group, so that entry must stay in the list.
            string[] masterAssets = new string[] {
				GameDefines.Assets.MASTER_AUDIO_MIXER,
				GameDefines.Assets.VIEW_CAST_SELECTION,
				GameDefines.Assets.VIEW_LOADING,
				GameDefines.Assets.VIEW_SETTINGS,
				GameDefines.Assets.VIEW_CAST_SETTINGS,
				GameDefines.Assets.VIEW_CAST_DEVICE_NOT_SUPPORTED,
				GameDefines.Assets.VIEW_CAST_NO_DEVICE_FOUND,
				GameDefines.Assets.VIEW_TUTORIAL,
				GameDefines.Assets.MODAL_LEGAL,
				GameDefines.Assets.MODAL_TERMS,
				GameDefines.Assets.LOCAL_CLIENT_HELPER,
                GameDefines.Assets.MODAL_GENERIC_CONFIRM,
                GameDefines.Assets.MODAL_ABOUT_ADS,
                GameDefines.Assets.UI_PLAYER_TOKEN_EIFFEL,
                GameDefines.Assets.UI_PLAYER_TOKEN_EASTER,
                GameDefines.Assets.UI_PLAYER_TOKEN_SPHINX,
                GameDefines.Assets.UI_PLAYER_TOKEN_LIBERTY
			};
			
			SingletonMonoBehaviour<GameController>.Instance.AssetManager.LoadResourceAssets(masterAssets, this._masterGroup, this.OnAssetsLoaded );
		}

		private void OnAssetsLoaded( Combustion.Asset[] assets )
		{
			// The loading view is fetched from the Master group and registered under the game's
			// loading view name before any flow step runs.
			LoadingView loadingView = SingletonMonoBehaviour<GameController>.Instance.GetAsset<LoadingView>( "Master", GameDefines.Assets.VIEW_LOADING );
			SingletonMonoBehaviour<GameController>.Instance.LoadingTransitionManager.AddLoadingView( GameDefines.Game.LoadingViewName, loadingView );

            LocalyticsManager.Init();

            this._bootFlow = new FlowController();
			this._bootFlow.Completed 	+= this.OnFlowCompleted;
			this._bootFlow.Failed 		+= this.OnFlowFailed;

            // The cast canvas renders through the camera tagged for casting. GameMode's disposal
            // clears CastScreens, CastHUD and CastModals from this list but leaves CastLoading.
            CreateCanvasFlowStep.Data castCanvasData = new CreateCanvasFlowStep.Data
            {
                canvasName = CanvasNames.CAST_CANVAS,
                enabledByDefault = true,
                canvasLayerName = GameDefines.UnityLayers.CastUI,

                canvasRenderMode = RenderMode.ScreenSpaceCamera,
                parentCamera = GameUtils.FindCameraWithTag(GameDefines.Game.CastCameraTag),

                scaleFactor = 1,
                referencePPU = 50f,

                viewManager = SingletonMonoBehaviour<GameController>.Instance.ViewManager,

                canvasLayers = new string[]
            {
                "CastScreens",
                "CastHUD",
                "CastModals",
                "CastLoading",
            },
            };

            // The device canvas scales with screen size against a 2731 by 1536 reference. GameMode
            // shows its join-failed modal on UILoading.
            CreateCanvasFlowStep.Data uiCanvasData = new CreateCanvasFlowStep.Data
            {
                canvasName = CanvasNames.UI_CANVAS,
                enabledByDefault = true,
                canvasLayerName = GameDefines.UnityLayers.DeviceUI,
                parentCamera = GameUtils.FindCameraWithTag(GameDefines.Game.DeviceUICameraTag),

                scaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize,
                referenceResolution = new Vector2(2731, 1536),

                viewManager = SingletonMonoBehaviour<GameController>.Instance.ViewManager,
                canvasLayers = new string[]
                {
                        "UIScreens",
                        "UIViews",
                        "UIHUD",
                        "UIModals",
                        "UIDebug",
                        "UILoading",
                }
            };

            this._bootFlow.AddStep(new SetupAudioFlowStep());
            this._bootFlow.AddStep(new CreateCanvasFlowStep { CanvasData = uiCanvasData });
            this._bootFlow.AddStep(new CreateCanvasFlowStep { CanvasData = castCanvasData });
            this._bootFlow.AddStep(new LoadLocaleFlowStep());
            this._bootFlow.AddStep(new SetupNotificationsFlowStep());

            this._bootFlow.Execute();
		}

		private void OnFlowCompleted()
		{
			// Marked ready before the store call, so readiness does not wait on the store's
			// answer.
			this.MarkAsReady();
			
			// Both events share one handler, which unsubscribes from both. Only the first event to
			// arrive therefore changes mode.
			StoreManager.OnStoreDataLoaded += OnStoreManagerReturned;
			StoreManager.OnStoreDataFailed += OnStoreManagerReturned;
			
			StoreManager.Initialize(GameDefines.IAP.Premium, GameDefines.IAP.SaleSuffix);

		}

		private void OnStoreManagerReturned()
		{
			StoreManager.OnStoreDataLoaded -= OnStoreManagerReturned;
			StoreManager.OnStoreDataFailed -= OnStoreManagerReturned;

            // The App_Start event is tagged whether the store data loaded or failed.
            LocalyticsManager.TagEvent("App_Start", null);

			_modeManager.ChangeMode<MenuMode>();
		}

		private void OnFlowFailed()
		{
			// On this path the store is never initialized and no mode change happens.
			this.MarkAsFailed();
		}
	}
}
