/*
 * Reference-counts requests to hide the view during transitions, showing either black ScreenFader
 * components on every eye camera or a logo cube box parented to this object. Each add call pushes
 * a request and each FadeFromTextureToScreen pops one. AddScreenFader builds visuals only when the
 * total goes from zero to one, and a kind's visuals are removed when that kind's own count returns
 * to zero. Camera faders are added by a coroutine that first waits for all eye cameras to exist,
 * and removal waits for that coroutine. The screen is kept awake while more than one request is
 * outstanding. When a new camera rig is built during a camera fade, the faders are rebuilt on its
 * cameras and the cube box is moved to it.
 */
namespace VRMeeting {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using VRMeeting.ScreenFader3D;

    //You can place this script on any gameobject in your scene.
    //Feel free to add additional guis and methods to this class to further customize
    //the plugin for your own needs.

    public class VRMeetingScreenFaderManager : MonoBehaviour {
        private static VRMeetingScreenFaderManager screenFaderManager;
        [SerializeField]
        private GameObject logoCubeboxPrefab;
        [SerializeField]
        private GameObject blackCubeboxPrefab;
        private GameObject screenFaderCubeboxObject;
        private ScreenFaderCubeBox screenFaderCubeBox;

        /// <summary>
        /// Count of outstanding requests of both kinds. AddScreenFader creates visuals only when
        /// this goes from 0 to 1; later requests share them until released.
        /// </summary>
        int screenFaderCount;
        public int ScreenFaderCount => screenFaderCount;
        List<CommonComponent.ScreenFader> faders = new List<CommonComponent.ScreenFader>();
        /// <summary>
        /// Kind of each outstanding request, true for the logo cube and false for camera faders.
        /// Every increment of the counters pushes one entry, every release pops one, and the
        /// negative-count reset clears the stack.
        /// </summary>
        Stack<bool> showLogoStack = new Stack<bool>();
        /// <summary>
        /// Fade-in duration of the most recent AddScreenFader call, reused when faders are rebuilt
        /// on a new camera rig.
        /// </summary>
        float fadeInDuration;
        /// <summary>
        /// Non-null while the add coroutine is waiting for cameras. Removal, extra requests and rig
        /// rebuilds check it so they do not race that coroutine.
        /// </summary>
        IEnumerator addScreenFaderCoroutine;
        IEnumerator removeScreenFaderCoroutine;
        /// <summary>
        /// Callbacks to fire when the running add coroutine finishes; requests made while it runs
        /// are chained onto this delegate.
        /// </summary>
        System.Action onScreenFaderAddedCallbacks;
        /// <summary>
        /// Per-kind counts of outstanding requests; FadeFromTextureToScreen removes a kind's
        /// visuals only when its own count reaches 0.
        /// </summary>
        int cameraScreenFaderCount;
        int cubeBoxScreenFaderCount;
        public bool IsPortalCalledFader;
        /// <summary>
        /// Searches the scene for an active instance on first use and caches it. Unity's null check
        /// also treats a destroyed manager as missing, so a new one is searched for. Returns null
        /// after logging an error if none exists.
        /// </summary>
        public static VRMeetingScreenFaderManager instance {
            get {
                if (!screenFaderManager) {
                    screenFaderManager = FindObjectOfType(typeof(VRMeetingScreenFaderManager)) as VRMeetingScreenFaderManager;

                    if (!screenFaderManager) {
                        Debug.LogError("There need to be one active VRMeetingScreenFaderManager script on a GameObject in your scene.");
                    }
                }

                return screenFaderManager;
            }
        }

        void Awake() {
            blackCubeboxPrefab = null;
        }

        private void OnEnable() {
            CommonComponent.EventBus.StartListeningEvent<CommonComponent.CameraRigBuiltEvent>(OnCameraRigBuilt);
        }

        private void OnDisable() {
            CommonComponent.EventBus.StopListeningEvent<CommonComponent.CameraRigBuiltEvent>(OnCameraRigBuilt);
        }

        /// <summary>
        /// Every LateUpdate, which runs after all Update calls of the frame, the cube box is asked
        /// to follow the camera rig.
        /// </summary>
        private void LateUpdate() {
            if(screenFaderCubeBox != null) {
                screenFaderCubeBox.UpdateToFollowCameraRig();
            }
        }

        private void ShowLogoCube() {
            Debug.Log("[VRMeetingScreenFaderManager::ShowLogoCube]");
            // The cube box is instantiated once under this object and reused, since HideLogoCube
            // only hides it.
            if(screenFaderCubeboxObject == null) {
                screenFaderCubeboxObject = Instantiate(logoCubeboxPrefab);
                screenFaderCubeboxObject.transform.SetParent(transform);
                screenFaderCubeBox = screenFaderCubeboxObject.GetComponent<ScreenFaderCubeBox>();
            }
            if(screenFaderCubeBox != null) {
                screenFaderCubeBox.Show();
            }
        }

        private void HideLogoCube() {
            Debug.Log("[VRMeetingScreenFaderManager::HideLogoCube]");
            if (screenFaderCubeBox != null) {
                screenFaderCubeBox.Hide();
            }
        }

        /// <summary>
        /// True when every entry of CameraEyeObjs is non-null; an empty array counts as all
        /// created.
        /// </summary>
        bool CheckAllCamerasCreated() {
            for(int i = 0; i < CommonComponent.VRSystem.instance.HmdManager.CameraEyeObjs.Length; i++) {
                if(CommonComponent.VRSystem.instance.HmdManager.CameraEyeObjs[i] == null) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Registers one request and records its kind. Example: with no outstanding requests, a
        /// camera request makes the count 1 and starts the add coroutine. A second request makes it
        /// 2, takes the early branch and only runs or queues its callback, so its showLogo does not
        /// change what is shown.
        /// </summary>
        public void AddScreenFader(Object caller, float fadeOutDuration, float fadeInDuration, bool showLogo = false, System.Action onScreenFaderAddedCallback = null) {
            screenFaderCount++;
            showLogoStack.Push(showLogo);
            if (showLogo) {
                cubeBoxScreenFaderCount++;
            } else {
                cameraScreenFaderCount++;
            }
            Debug.Log("[VRMeetingScreenFaderManager::AddScreenFader] screenFaderCount: " + screenFaderCount + ", cubeBoxScreenFaderCount: " + cubeBoxScreenFaderCount + ", cameraScreenFaderCount: " + cameraScreenFaderCount + ", caller: " + caller);
            this.fadeInDuration = fadeInDuration;
            // Visuals already exist or are being added. If adding has finished, the callback runs
            // now; otherwise it is chained to run when the add coroutine finishes.
            if (screenFaderCount > 1) {
                Debug.Log("[VRMeetingScreenFaderManager::AddScreenFader] make the screen sleep to NeverSleep");
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                if (addScreenFaderCoroutine == null) {
                    if (onScreenFaderAddedCallback != null) {
                        onScreenFaderAddedCallback.Invoke();
                    }
                } else {
                    onScreenFaderAddedCallbacks += onScreenFaderAddedCallback;
                }
                return;
            } else if (screenFaderCount < 1) {
                Debug.Log("[VRMeetingScreenFaderManager::AddScreenFader] make the screen sleep to SystemSetting");
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                Debug.LogError("[VRMeetingScreenFaderManager::AddScreenFader] screenFaderCount number is incorrect: " + screenFaderCount + ", caller: " + caller);
                return;
            }

            // When an unfinished add coroutine is replaced, its pending callbacks are merged into
            // the new callback so none is lost.
            if (addScreenFaderCoroutine != null) {
                onScreenFaderAddedCallback += onScreenFaderAddedCallbacks;
                StopCoroutine(addScreenFaderCoroutine);
            }

            // A pending removal is stopped so it does not fade out the faders this request is
            // about to add.
            if(removeScreenFaderCoroutine != null) {
                StopCoroutine(removeScreenFaderCoroutine);
            }

            addScreenFaderCoroutine = WaitCamerasAndAddScreenFaderCoroutine(fadeOutDuration, fadeInDuration, showLogo, onScreenFaderAddedCallback);
            StartCoroutine(addScreenFaderCoroutine);
        }

        /// <summary>
        /// Camera requests go through AddScreenFader and wait for its callback, which fires in the
        /// same frame when faders are already in place. Logo requests are counted here directly and
        /// always show the cube box, whatever the count, without touching the sleep timeout or the
        /// add and remove coroutines.
        /// </summary>
        public IEnumerator AddScreenFaderCoroutine(Object caller, float fadeOutDuration, float fadeInDuration, bool showLogo = false) {

            if(!showLogo) {
                bool isScreenFaderAdded = false;
                AddScreenFader(caller, fadeOutDuration, fadeInDuration, showLogo: showLogo, () => {
                    isScreenFaderAdded = true;
                });

                while(isScreenFaderAdded == false) {
                    yield return null;
                }
            } else {
                screenFaderCount++;
                showLogoStack.Push(showLogo);
                if (showLogo) {
                    cubeBoxScreenFaderCount++;
                } else {
                    cameraScreenFaderCount++;
                }
                Debug.Log("[VRMeetingScreenFaderManager::AddScreenFaderCoroutine] screenFaderCount: " + screenFaderCount + ", cubeBoxScreenFaderCount: " + cubeBoxScreenFaderCount + ", cameraScreenFaderCount: " + cameraScreenFaderCount + ", caller: " + caller);

                ShowLogoCube();
            }
        }

        private IEnumerator WaitCamerasAndAddScreenFaderCoroutine(float fadeOutDuration, float fadeInDuration, bool showLogo = false, System.Action onScreenFaderAddedCallback = null) {
            // Replaces the shared callback delegate with the one passed in, which already carries
            // any merged pending callbacks.
            onScreenFaderAddedCallbacks = onScreenFaderAddedCallback;

            if (!showLogo) {
                // Old faders, for example those on a previous camera rig, are destroyed without a
                // fade so each camera ends up with only the fader from this call.
                if (faders.Count > 0) {
                    ClearFaders();
                }

                // Polls once per frame until every eye camera exists.
                while (!CheckAllCamerasCreated()) {
                    Debug.Log("[VRMeetingScreenFaderManager::WaitCamerasAndAddScreenFaderCoroutine] While wait");
                    yield return null;
                }
                for (int i = 0; i < CommonComponent.VRSystem.instance.HmdManager.CameraEyeObjs.Length; i++) {
                    Debug.Log("[VRMeetingScreenFaderManager::WaitCamerasAndAddScreenFaderCoroutine] Add ScreenFader " + CommonComponent.VRSystem.instance.HmdManager.CameraEyeObjs[i].name);
                    // One ScreenFader per eye camera: with two eye objects, two faders start
                    // fading the screen to black and are tracked in faders.
                    var fader = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObjs[i].AddComponent<CommonComponent.ScreenFader>();
                    if (showLogo) {
                        fader.fadeTexture = Resources.Load("LoadingSkybox/LoadingScreen") as Texture2D;
                        fader.fadeColor = Color.white;
                    } else {
                        fader.fadeColor = Color.black;
                    }

                    fader.fadeOutDuration = fadeOutDuration;
                    fader.fadeInDuration = fadeInDuration;
                    fader.BeginFadeFromScreenToTexture();
                    faders.Add(fader);

                }
            } else {
                ShowLogoCube();
            }

            // Callbacks fire after the faders have begun fading or the cube box is shown. Clearing
            // the handle afterwards lets a deferred removal proceed.
            if(onScreenFaderAddedCallbacks != null) {
                onScreenFaderAddedCallbacks();
            }

            addScreenFaderCoroutine = null;
        }

        /// <summary>
        /// Releases the most recent request. Example: a camera request then a logo request leave
        /// the stack as camera, logo. The first release pops logo, so the cube count goes 1→0 while
        /// the camera count stays 1, and only the cube is hidden. The second pops camera, the
        /// camera count goes 1→0, and the eye faders fade back to the scene.
        /// </summary>
        public void FadeFromTextureToScreen(Object caller) {
            screenFaderCount--;
            Debug.Log("[VRMeetingScreenFaderManager::FadeFromTextureToScreen] screenFaderCount: " + screenFaderCount + ", caller: " + caller);

            // Once no request is outstanding, the screen sleep timeout returns to the system
            // setting.
            if (screenFaderCount <= 0) {
                Debug.Log("[VRMeetingScreenFaderManager::FadeFromTextureToScreen] make the screen sleep to SystemSetting");
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }

            // More releases than requests: all counters and the stack are reset to zero instead of
            // popping an empty stack, which would throw.
            if (screenFaderCount < 0) {
                Debug.LogError("[VRMeetingScreenFaderManager::FadeFromTextureToScreen] screenFaderCount number is incorrect: " + screenFaderCount + ", caller: " + caller + ", force number to 0.");
                screenFaderCount = 0;
                cameraScreenFaderCount = 0;
                cubeBoxScreenFaderCount = 0;
                showLogoStack.Clear();
                return;
            }
            // The kind comes from the top of the stack, that is the latest request, not from the
            // caller, so releases are expected in reverse order of requests.
            var showLogo = showLogoStack.Pop();
            if (showLogo) {
                cubeBoxScreenFaderCount--;
            } else {
                cameraScreenFaderCount--;
            }

            Debug.Log("[VRMeetingScreenFaderManager::FadeFromTextureToScreen] cubeBoxScreenFaderCount: " + cubeBoxScreenFaderCount + ", cameraScreenFaderCount: " + cameraScreenFaderCount);

            // While both kinds still have requests, both visuals stay.
            if(cubeBoxScreenFaderCount > 0 && cameraScreenFaderCount > 0) {
                // Skip to remove fader
                return;
            }

            // If the add coroutine is still waiting for cameras, fading back is deferred until the
            // faders exist.
            if (!showLogo && cameraScreenFaderCount == 0) {
                if (addScreenFaderCoroutine != null) {
                    removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(showLogo);
                    StartCoroutine(removeScreenFaderCoroutine);
                } else {
                    FadeFromTextureToScreenImmediate();
                }
            } else if(showLogo && cubeBoxScreenFaderCount == 0) {
                HideLogoCube();
            }
        }

        /// <summary>
        /// Waits until the add coroutine has cleared its handle, then fades back or hides the cube.
        /// </summary>
        private IEnumerator RemoveScreenFaderCoroutine(bool showLogo) {

            while (addScreenFaderCoroutine != null) {
                // Wait for camera add
                yield return null;
            }

            if (!showLogo) {
                FadeFromTextureToScreenImmediate();
            } else {
                HideLogoCube();
            }
            removeScreenFaderCoroutine = null;
        }

        /// <summary>
        /// Stops any unfinished add, then starts each surviving fader fading back to the scene and
        /// drops all of them from the list; each one destroys itself after completing.
        /// </summary>
        private void FadeFromTextureToScreenImmediate() {

            if (addScreenFaderCoroutine != null) {
                StopCoroutine(addScreenFaderCoroutine);
                addScreenFaderCoroutine = null;
            }

            if (faders != null) {

                foreach (var fader in faders) {
                    // Faders are lost while scene loading
                    if (fader != null) {
                        /* 
                         * Remove fader to avoid complete immedialtely because fade completely
                         * when fader.fadeInDuration < how long time to load scene
                         */
                        fader.fadeToScreenCompleteFunc += () => {
                            // Each closure captures its own fader because a C# foreach variable is
                            // new on every iteration. The component is destroyed one second more
                            // than its fade-in duration after completion.
                            fader.StopFadeFromTextureToScreen();
                            Destroy(fader, fader.fadeInDuration + 1.0f);
                        };
                        fader.BeginFadeFromTextureToScreen();
                    }
                }
                
                // The list is emptied right away, so ClearFaders and later rebuilds no longer
                // touch these fading components.
                faders.Clear();
            }
        }

        /// <summary>
        /// Destroys the tracked faders at once, without fading back, and forgets them.
        /// </summary>
        public void ClearFaders() {
            foreach (var fader in faders) {
                Destroy(fader);
            }
            faders.Clear();
        }

        /// <summary>
        /// On a new camera rig, camera faders are rebuilt only if a camera request is outstanding;
        /// with only logo requests the cube box is just moved.
        /// </summary>
        private void OnCameraRigBuilt(CommonComponent.CameraRigBuiltEvent eventArg) {
            bool isCamFaderAdd = false;
            foreach(bool showLogo in showLogoStack) {
                // Add screenfade if stack not include Logo fade
                if (!showLogo) {
                    isCamFaderAdd = true;
                }
            }

            // Create screenFader to new CameraRig while start to fade.
            if(isCamFaderAdd && screenFaderCount > 0) {
                // Callbacks waiting on a stopped add coroutine are handed to the new one; if no
                // add was running, null is passed.
                System.Action pendingCallbacks = null;
                if (addScreenFaderCoroutine != null) {
                    pendingCallbacks = onScreenFaderAddedCallbacks;
                    StopCoroutine(addScreenFaderCoroutine);
                }
                // Uses a fade-out duration of 0.0 and the stored fade-in duration; the coroutine
                // first destroys the faders left in the list.
                addScreenFaderCoroutine = WaitCamerasAndAddScreenFaderCoroutine(0.0f, fadeInDuration, false, pendingCallbacks);
                StartCoroutine(addScreenFaderCoroutine);
            }

            // The cube box is placed at the new rig root's position and rotation.
            if(screenFaderCubeboxObject != null) {
                screenFaderCubeboxObject.transform.position = CommonComponent.VRSystem.instance.CameraRigRoot.transform.position;
                screenFaderCubeboxObject.transform.rotation = CommonComponent.VRSystem.instance.CameraRigRoot.transform.rotation;
            }
            
        }
    }
}
