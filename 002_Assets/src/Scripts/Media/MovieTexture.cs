/*
 * Wraps an IMediaPlayer in a Unity component that queues playback requests and runs them one at a
 * time. Public calls such as SetVideoUrl, Play, Pause, Seek and Stop only append a command
 * component to cmdList, after dropping queued commands that the new request replaces. The
 * ExecutingCmds coroutine takes the head of the list every half second and runs its Execute, which
 * calls the matching private Internal method; these check and update nowState. Init starts this
 * loop along with a per-frame plugin event, a one-second end-of-stream poll and a half-second
 * buffering poll, and UnInit stops them all. For remote URLs outside the IsChinaSku build, the HLS
 * master playlist is downloaded with a JWT, its first media playlist is fetched, and the .ts lines
 * are rewritten to absolute signed URLs in a temp .m3u8 file that the player opens.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.JWT;
using Cysharp.Threading.Tasks;
using CommonComponent;

using VRMeeting.Events.UI;

namespace JalveVik
{
    public class MovieTexture : MonoBehaviour
    {
		/// <summary>
		/// Static, so every instance shares it. It supplies the random suffix of the temp playlist
		/// name in GetTempM3U8Path.
		/// </summary>
		static System.Random rnd = new System.Random();
        /// <summary>
        /// Delay before the first checkBuffering call and the interval between calls, in seconds,
        /// as passed to InvokeRepeating in Init.
        /// </summary>
        const float FIRST_CHECK_BUFFERING_SEC = 1.0f;
        const float CHECK_BUFFERING_SEC = 0.5f;
        /// <summary>
        /// checkBuffering raises the buffering-on event only when bufferingCount has reached this
        /// value. SetVideoUrlInternal starts the count here, so the first buffering tick after a
        /// new URL reports at once. After a reset to 0, ticks one to four only raise the count to
        /// 4, and the fifth consecutive tick, two seconds after the first, raises the event.
        /// </summary>
        const int SHOW_BUFFERING_COUNT = 4;

        /// <summary>
        /// Pending commands in arrival order. Public methods append at the back and ExecutingCmds
        /// takes from the front. Each entry is a component added to this GameObject, so every
        /// removal must also Destroy it.
        /// </summary>
        private LinkedList<CmdBase> cmdList = new LinkedList<CmdBase>();
        /// <summary>
        /// The command whose Execute is running. It has already left cmdList, so ClearAllCmds
        /// reaches it only through this field, to ask it to stop.
        /// </summary>
        private CmdBase nowExecutedCmd = null;
		/// <summary>
		/// Set to true by SetVideoSourceInternal and to false by SetVideoUrlInternal.
		/// </summary>
		private bool bFile = true;
		/// <summary>
		/// These four hold the arguments of the last SetVideoUrlInternal call, so ReSetVideoUrl can
		/// load the same source again on a retry.
		/// </summary>
		private string videoPath = string.Empty;
		private string assetInfoId = string.Empty;
		private bool bFileStream = false;
        private bool onlyAudio = false;
        /// <summary>
        /// Created by Init. It is null before Init and after UnInit. Many methods below call it
        /// without a null check and so need Init first.
        /// </summary>
        private IMediaPlayer mediaPlayer;
        private Coroutine checkEndedCoroutine;
        /// <summary>
        /// Both token callbacks set this flag. GetRealTokenByAssetInfoId waits one frame at a time
        /// until it turns true.
        /// </summary>
        private bool isGetResponse = false;

		/// <summary>
		/// Playback state as the command methods see it. The Internal methods check it before
		/// acting. checkEnded and onStateChange can overwrite it from outside the queue.
		/// </summary>
		private State nowState = State.UninitSource;
		/// <summary>
		/// Counts checkBuffering ticks. See SHOW_BUFFERING_COUNT for how it gates the buffering-on
		/// event, and checkBuffering for how it is reset.
		/// </summary>
		private int bufferingCount = SHOW_BUFFERING_COUNT;
        /// <summary>
        /// Static, so the last result passed to NetworkPingCallback is shared by every instance.
        /// </summary>
        static private string network_Ping_stat = string.Empty;

        /// <summary>
        /// cmd list
        /// </summary>

        const float FIRST_CHECK_CMD_SEC = 1.0f;
        /// <summary>
        /// Pause between queue checks in ExecutingCmds. A new command can start up to half a second
        /// after it is added.
        /// </summary>
        const float CHECK_CMD_SEC = 0.5f;

        /// <summary>
        /// Base for queued commands. It derives from MonoBehaviour so subclasses can start nested
        /// coroutines on their own component. Each instance is added to the player's GameObject and
        /// destroyed once it has run or has been cleared.
        /// </summary>
        class CmdBase : MonoBehaviour
        {
            protected MovieTexture player;
            protected Command cmd;
            /// <summary>
            /// Set by ForceStop. Only PlayCmd reads it: before each attempt and on each polling
            /// frame.
            /// </summary>
            protected bool isForceStop = false;
            public void SetPlayer(MovieTexture player)
            {
                this.player = player;
            }
            /// <summary>
            /// The default waits one frame and does nothing else. Subclasses override it.
            /// </summary>
            public virtual IEnumerator Execute()
            {
                yield return null;
            }
            /// <summary>
            /// Only raises the flag. A running coroutine stops only if it polls the flag.
            /// </summary>
            public virtual void ForceStop() {
                isForceStop = true;
            }
            public Command GetCommand() {
                return cmd;
            }
        }

        /// <summary>
        /// Kind tag. ClearCmds uses it to drop queued commands of one type.
        /// </summary>
        enum Command
        {
            SetVideoSource = 0,
            SetVideoUrl,
            Play,
            Pause,
            Stop,
            Resume,
            Seek,
        }

        /// <summary>
        /// UninitSource means no source is loaded. Prepared means a source is set but not yet
        /// playing. Ended is set by checkEnded when the player reports end of stream.
        /// </summary>
        public enum State
        {
            Prepared = 0,
            Start,
            Pause,
            Ended,
            UninitSource,
        }

        /// <summary>
        /// Loads a local source synchronously and completes after one frame.
        /// </summary>
        class SetVideoSourceCmd : CmdBase
        {
            public string videoPath;
            public SetVideoSourceCmd() : base()
            {
                cmd = Command.SetVideoSource;
            }
            public void SetVideoPath(string videoPath)
            {
                this.videoPath = videoPath;
            }
            public override IEnumerator Execute()
            {
                player.SetVideoSourceInternal(videoPath);
                yield return null;
            }
        }

        /// <summary>
        /// Stores the URL arguments until the queue runs it. Execute waits for the whole playlist
        /// download and rewrite, so a Play queued behind it finds the Prepared state.
        /// </summary>
        class SetVideoUrlCmd : CmdBase
        {
            public string videoPath;
            public bool bFileStream;
            public string assetInfoId = string.Empty;
            public bool onlyAudio;
            public SetVideoUrlCmd() : base()
            {
                cmd = Command.SetVideoUrl;
            }
            public void SetVideoUrl(string videoPath, bool bFileStream = false, string assetInfoId = "", bool onlyAudio = false)
            {
                this.videoPath = videoPath;
                this.bFileStream = bFileStream;
                this.assetInfoId = assetInfoId;
                this.onlyAudio = onlyAudio;
            }
            public override IEnumerator Execute()
            {
                Debug.Log("[MovieTexture][SetVideoUrlInternal] Execute");
                // The nested coroutine is started on this command component, and ExecutingCmds
                // waits for it to finish before the next command runs.
                yield return StartCoroutine(player.SetVideoUrlInternal(videoPath, bFileStream, assetInfoId, onlyAudio));
                Debug.Log("[MovieTexture][SetVideoUrlInternal] Execute after");
            }
        }

        /// <summary>
        /// Starts playback, then waits for the first rendered frame. If buffering stalls, it
        /// reloads the source and tries again.
        /// </summary>
        class PlayCmd : CmdBase
        {
            /// <summary>
            /// Set by the onRenderFirstFrame listener, or seeded from the player when Execute
            /// starts.
            /// </summary>
            private bool isGetFirstFrame = false;
            public PlayCmd() : base()
            {
                cmd = Command.Play;
            }
            void OnFirstFrame()
            {
                Debug.Log("[MovieTexture][PlayInternal] OnFirstFrame");
                this.isGetFirstFrame = true;
            }
            /// <summary>
            /// Removes the first-frame listener when the component is destroyed, whether it
            /// finished or was cleared. removeRenderFirstFrameEvent skips the removal if UnInit has
            /// already released the player.
            /// </summary>
            private void OnDestroy()
            {
                Debug.Log("[MovieTexture][PlayInternal] OnDestroy");
                player.removeRenderFirstFrameEvent(this.OnFirstFrame);
            }

            public override IEnumerator Execute()
            {
                Debug.Log("[MovieTexture][PlayInternal] Execute");
                
                // The listener catches first frames that arrive later. The direct read below
                // covers a frame that was already rendered before this command ran.
                this.player.addRenderFirstFrameEvent(this.OnFirstFrame);
                this.isGetFirstFrame = player.IsGetFirstFrame();
                yield return StartCoroutine(this.RetryPlay());
            }
            /// <summary>
            /// Makes at most four attempts, for counter values 0 through 3. Each attempt calls
            /// PlayInternal and then polls the buffered position once per frame. If the position
            /// stays unchanged for too many frames, the attempt counts as stalled: ReSetVideoUrl
            /// reloads the source and the counter goes up. A reload also follows the fourth stall,
            /// and then the player is stopped and cleared. PlayInternal plays only from Prepared,
            /// so later attempts rely on the reload having set that state again.
            /// </summary>
            private IEnumerator RetryPlay()
            {
                bool isNeedRePlay = true;
                int isNeedRePlayCount = 0;
                while (isNeedRePlayCount <= 3 && isNeedRePlay == true)
                {
                    Debug.Log(string.Format("[MovieTexture][PlayInternal] RetryPlay {0} isForceStop: {1}"
                        , isNeedRePlayCount
                        , this.isForceStop));
                    // Checked before each attempt, so ClearAllCmds can end the retries between
                    // reloads.
                    if (this.isForceStop == true)
                    {
                        isNeedRePlay = false;
                        break;
                    }

                    // Reset for each attempt. Only a stall in the inner loop sets it again.
                    isNeedRePlay = false;
                    this.player.PlayInternal();
                    long nowBufferdPos = 0;
                    long preBufferdPos = 0;
                    int bufferedUpdateCount = 0;
                    int bufferedNotUpdateCount = 0;
                    // Frames with an unchanged buffered position allowed per attempt; at 60 frames
                    // per second this is about 12.5 seconds. The counter is not reset when the
                    // position moves, so it adds up all unchanged frames in the attempt.
                    const int maxBufferedNotUpdateCount = 750;
                    Debug.Log(string.Format("[MovieTexture][PlayInternal] RetryPlay bufferedUpdateCount: {0}"
                        , bufferedUpdateCount));
                    // The loop ends on the first frame, on a stall, or on a force stop.
                    while (this.isGetFirstFrame == false && isNeedRePlay == false && this.isForceStop == false)
                    {
                        nowBufferdPos = player.GetBufferedPos();
                        if (nowBufferdPos != preBufferdPos)
                        {
                            Debug.Log("[MovieTexture][PlayInternal] BufferedUpdateCount:" + (++bufferedUpdateCount));
                            Debug.Log("[MovieTexture][PlayInternal] nowBufferdPos:" + nowBufferdPos);
                        }
                        else
                        {
                            bufferedNotUpdateCount++;
                        }
                        if( bufferedNotUpdateCount >= maxBufferedNotUpdateCount )
                        {
                            Debug.Log(string.Format("[MovieTexture][PlayInternal] bufferedNotUndateCount>={0}, {1}"
                                , maxBufferedNotUpdateCount
                                , bufferedNotUpdateCount));
                            isNeedRePlay = true;
                            break;
                        }
                        if (this.isGetFirstFrame == true)
                        {
                            isNeedRePlay = false;
                            Debug.Log("[MovieTexture][PlayInternal] isGetFirstFrame true break");
                            break;
                        }
                        // Compared on the next frame to detect whether buffering has moved.
                        preBufferdPos = nowBufferdPos;
                        yield return null;
                    }
                    if (isNeedRePlay == true)
                    {
                        Debug.Log("[MovieTexture][PlayInternal] isNeedRePlay true, stop mediaPlayer and retry");
                        // Raises OnResetVideoUrl, then repeats the full URL setup. That stops the
                        // player and leaves the state at Prepared for the next PlayInternal.
                        yield return player.ReSetVideoUrl();
                        Debug.Log("[MovieTexture][PlayInternal] after resetVideoUrl");
                        isNeedRePlayCount++;
                    }
                }
                // Still true only if the last attempt stalled. A force stop leaves the loop with
                // this flag false.
                if (isNeedRePlay == true)
                {
                    Debug.LogError("[MovieTexture][PlayInternal] isNeedRePlay true, fail to play this source!!!");
                    // This also clears cmdList, so commands queued behind this Play are dropped.
                    // It also sets this command's own force-stop flag, which no longer matters at
                    // this point.
                    player.StopImmediatelyAndClear();
                    // should do stop when PlayInternal fail
                }
                else if (this.isForceStop == false)
                {
                    Debug.Log(string.Format("[MovieTexture][PlayInternal] success to play isGetFirstFrame: {0}"
                        , this.isGetFirstFrame));
                }
                else
                {
                    Debug.Log("[MovieTexture][PlayInternal] Force stop, do nothing");
                }
                yield return null;
            }
        }


        /// <summary>
        /// A targetMs of -1 means pause now. Any other value is passed to the player as a pause
        /// time, without a state check or a state change.
        /// </summary>
        class PauseCmd : CmdBase
        {
            /// <summary>
            /// -1 is the pause-now value that PauseInternal checks for.
            /// </summary>
            public float targetMs = -1;
            public PauseCmd() : base()
            {
                cmd = Command.Pause;
            }
            public void SetPauseTime(float targetMs = -1)
            {
                this.targetMs = targetMs;
            }
            public override IEnumerator Execute()
            {
                player.PauseInternal(targetMs);
                yield return null;
            }
        }

        /// <summary>
        /// Stops through StopImmediately, which leaves the state at UninitSource. A later Play
        /// therefore needs a new source first.
        /// </summary>
        class StopCmd : CmdBase
        {
            public StopCmd() : base()
            {
                cmd = Command.Stop;
            }
            public override IEnumerator Execute()
            {
                player.StopImmediately();
                yield return null;
            }
        }

        /// <summary>
        /// Resumes through ResumeInternal, which acts only from the Pause state.
        /// </summary>
        class ResumeCmd : CmdBase
        {
            public ResumeCmd() : base()
            {
                cmd = Command.Resume;
            }
            public override IEnumerator Execute()
            {
                player.ResumeInternal();
                yield return null;
            }
        }

        /// <summary>
        /// msec is the target position in milliseconds. isFast is passed to the player unchanged.
        /// </summary>
        class SeekCmd : CmdBase
        {
            public float msec;
            public bool isFast = false;
            public SeekCmd() : base()
            {
                cmd = Command.Seek;
            }
            public void SetSeekTime(float msec)
            {
                this.msec = msec;
            }
            public void SetIsFast(bool isFast)
            {
                this.isFast = isFast;
            }
            public override IEnumerator Execute()
            {
                player.SeekInternal(msec, isFast);
                yield return null;
            }
        }

        /// <summary>
        /// Removes and destroys every queued command of one kind. The next node is read before
        /// removal because LinkedList.Remove detaches the node from the list. The running command
        /// is not in the list and is not affected.
        /// </summary>
        private void ClearCmds(Command cmd)
        {
            var listNode = cmdList.First;
            while (listNode != null)
            {
                var nextListNode = listNode.Next;
                if (listNode.Value.GetCommand() == cmd)
                {
                    Destroy(listNode.Value);
                    cmdList.Remove(listNode);
                }
                listNode = nextListNode;
            }
        }

        /// <summary>
        /// Asks the running command to stop, then empties the queue. The running command still
        /// finishes on its own; only PlayCmd checks the stop flag, so other commands complete
        /// normally.
        /// </summary>
        private void ClearAllCmds()
        {
            if (nowExecutedCmd != null) {
                nowExecutedCmd.ForceStop();
            }

            var listNode = cmdList.First;
            while (listNode != null)
            {
                var nextListNode = listNode.Next;
                Destroy(listNode.Value);
                cmdList.Remove(listNode);
                listNode = nextListNode;
            }
        }


        /// <summary>
        /// LifeCycle
        /// </summary>
        public void Init(IMediaPlayer.StreamProtocol protocol)
		{
            // Creates the player at volume 75 and starts the loops this component needs: a plugin
            // event every frame, an end-of-stream check every second, a buffering check every half
            // second after a one-second delay, and the command queue.
            Debug.Log("MovieTexture -- init");
            // Calling Init again first tears down the old player, which also stops its loops and
            // clears queued commands.
            if (mediaPlayer != null)
            {
                UnInit();
            }
            mediaPlayer = IMediaPlayer.CreateInstance(gameObject, this.gameObject.name, this, protocol);
            mediaPlayer.movieTextureObj = gameObject;
            mediaPlayer.Init();
            mediaPlayer.SetVolume(75f);

            // Created here, so SetTextureToVideoTexture and SetDebugPanelText need Init to have
            // run. Update does nothing while this is null.
            debugPanels = new Dictionary<long, GameObject>();

            // Clears any loops still running on this component before starting new ones.
            StopAllCoroutines();
            StartCoroutine("CallPluginAtNextFrame");
            StartCoroutine(checkEnded());
            InvokeRepeating("checkBuffering", FIRST_CHECK_BUFFERING_SEC, CHECK_BUFFERING_SEC);
            StartCoroutine("ExecutingCmds");
        }

        /// <summary>
        /// Unity calls this when the component or its GameObject is destroyed. The player is
        /// released here.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("MovieTexture--OnDestroy");
            UnInit();
        }

        /// <summary>
        /// The order matters. The loops stop first, so no poll touches mediaPlayer after it is set
        /// to null. Queued commands are then cleared and playback stopped while the player still
        /// exists. The player is released last. A second call skips the player step because the
        /// field is null.
        /// </summary>
        public void UnInit()
        {
            Debug.Log("MovieTexture--UnInit");
            StopAllCoroutines();
            CancelInvoke("checkBuffering");
            StopImmediatelyAndClear();
            if (mediaPlayer != null)
            {
                mediaPlayer.UnInit();
                Destroy(mediaPlayer);
            }
            mediaPlayer = null;
        }

        /// <summary>
        /// Runs one command at a time. The head is removed from the list before it runs, so clear
        /// calls made meanwhile only affect waiting commands. The loop waits for Execute to finish
        /// and then destroys the command. It also waits CHECK_CMD_SEC after each command, so two
        /// queued commands start at least half a second apart.
        /// </summary>
        private IEnumerator ExecutingCmds()
        {
            while (true)
            {
                if (cmdList.Count >= 1)
                {
                    var nowCmd = cmdList.First.Value;
                    nowExecutedCmd = nowCmd;
                    cmdList.RemoveFirst();
                    yield return StartCoroutine(nowCmd.Execute());
                    Destroy(nowCmd);
                    nowExecutedCmd = null;
                }
                yield return new WaitForSeconds(CHECK_CMD_SEC);
            }
        }

        /// <summary>
        /// Returns black when there is no player.
        /// </summary>
        public Color GetVideoTexturePixel(int x, int y)
        {
            if (mediaPlayer != null) {
                return mediaPlayer.GetVideoTexturePixel(x, y);
            }
            return Color.black;
        }
		
        /// <summary>
        /// Sends the player's plugin event once per frame, starting after one frame. It uses
        /// mediaPlayer without a check, and UnInit stops this loop before it clears the field.
        /// </summary>
        public IEnumerator CallPluginAtNextFrame()
        {
            while (true)
            {
                yield return null;
                mediaPlayer.IssuePluginEvent();
            }
        }

        /// <summary>
        /// Debug text panels keyed by the display object's instance id, one per object passed to
        /// SetTextureToVideoTexture.
        /// </summary>
        private Dictionary<long, GameObject> debugPanels;

        /// <summary>
        /// Each frame, refreshes every panel while the debug flag is on and hides every panel while
        /// it is off. Entries whose GameObject has been destroyed compare equal to null and are
        /// skipped.
        /// </summary>
        void Update()
        {
            if (debugPanels == null)
            {
                return;
            }
            foreach (var item in debugPanels)
            {
                if (item.Value != null)
                {
                    if (VRMeeting.VRMeetingDebugManager.instance.ShowDebugInformation)
                    {
                        item.Value.SetActive(true);
                        var component = item.Value.GetComponent<TMPro.TextMeshPro>();
                        if (component != null)
                        {
                            // The text is rebuilt from scratch every frame.
                            component.text = "pos:" + GetCurrentPosition() + "\n";
                            component.text += "status:" + GetState() + "\n";
                            component.text += "IsBuffering:" + IsBuffering() + "\n";
                        }
                    }
                    else
                    {
                        item.Value.SetActive(false);
                    }
                }
            }

        }

        /// <summary>
        /// Binds the video texture to obj and attaches a new hidden debug panel from the "Position"
        /// prefab in Resources. A second call for the same object destroys the old panel first, so
        /// each object keeps at most one panel. Needs Init, since debugPanels and mediaPlayer are
        /// used without null checks.
        /// </summary>
        public void SetTextureToVideoTexture(GameObject obj)
        {
            if (debugPanels.ContainsKey(obj.GetInstanceID()))
            {
                Destroy(debugPanels[obj.GetInstanceID()]);
                debugPanels.Remove(obj.GetInstanceID());
            }
            Debug.Log("SetTextureToVideoTexture: " + obj.name);
            mediaPlayer.SetTextureToVideoTexture(obj, 0);
            GameObject prefab = Instantiate(Resources.Load("Position", typeof(GameObject)) as GameObject, Vector3.zero, Quaternion.identity);
            prefab.SetActive(false);
            // Parenting makes the panel follow the object. The local transform set next is
            // relative to it.
            prefab.transform.SetParent(obj.transform);
            debugPanels.Add(obj.GetInstanceID(), prefab);
            // Default panel layout. Callers can change it later with SetDebugPanelText.
            SetDebugPanelText(obj, 0.5f, new Vector2(0.75f, 0.4f), new Vector3(0, 0, -0.02f), Quaternion.identity, new Vector3(1, 1, -1));
            mediaPlayer.SetVideoMaterial();
        }

        /// <summary>
        /// Works only for objects registered by SetTextureToVideoTexture; others are logged and
        /// ignored. The prefab must carry a RectTransform and a TextMeshPro, because both are
        /// fetched without null checks.
        /// </summary>
        public void SetDebugPanelText(GameObject obj, float fontsize, Vector2 rectSize, Vector3 localPos, Quaternion localRot, Vector3 localScale)
        {
            if (!debugPanels.ContainsKey(obj.GetInstanceID()))
            {
                Debug.Log("SetDebugPanelText -- not contain this object:" + obj);
                return;
            }
            Debug.Log("SetDebugPanelText -- start:" + debugPanels[obj.GetInstanceID()].name + ", " + obj.name);
            debugPanels[obj.GetInstanceID()].GetComponent<RectTransform>().sizeDelta = rectSize;
            debugPanels[obj.GetInstanceID()].transform.localPosition = localPos;
            debugPanels[obj.GetInstanceID()].transform.localRotation = localRot;
            debugPanels[obj.GetInstanceID()].transform.localScale = localScale;
            
            debugPanels[obj.GetInstanceID()].GetComponent<TMPro.TextMeshPro>().fontSize = fontsize;
        }

        /// <summary>
        /// The panel is removed even when the player no longer exists.
        /// </summary>
        public void RemoveVideoTexture(GameObject obj)
        {
            if (debugPanels.ContainsKey(obj.GetInstanceID()))
            {
                Destroy(debugPanels[obj.GetInstanceID()]);
                debugPanels.Remove(obj.GetInstanceID());
            }
            if (mediaPlayer != null)
            {
                mediaPlayer.RemoveDisplayObj(obj);
            }
        }

        /// <summary>
        /// Detaches every display object from the player but leaves the debugPanels entries in
        /// place.
        /// </summary>
        public void RemoveAllVideoTexture()
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.RemoveAllDisplayObj();
            }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public static string DebugString()
        {
            return string.Empty;
        }

        public State GetState()
        {
            return this.nowState;
        }

        /// <summary>
        /// Loading a new source replaces all pending work. Queued commands are dropped and the
        /// running one is asked to stop before the load is queued.
        /// </summary>
        public void SetVideoSource(string videoPath = null)
        {
            Debug.Log("MovieTexture-SetVideoSource");
            ClearAllCmds();
            var newCmd = this.gameObject.AddComponent<SetVideoSourceCmd>();
            newCmd.SetPlayer(this);
            newCmd.SetVideoPath(videoPath);
            this.cmdList.AddLast(newCmd);
        }

        /// <summary>
        /// Unlike the URL path, this neither stops the player first nor resets bufferingCount.
        /// </summary>
        private void SetVideoSourceInternal(string videoPath = null)
        {
            Debug.Log("MovieTexture-SetVideoSourceInternal");
            this.bFile = true;
            this.mediaPlayer.SetVideoSource(videoPath);
            this.nowState = State.Prepared;
        }

        /// <summary>
        /// Uses the same replacement rule as SetVideoSource. The URL and flags are stored in the
        /// command until it runs.
        /// </summary>
        public void SetVideoUrl(string videoPath, bool bFileStream = false, string assetInfoId = "", bool onlyAudio = false)
        {
            Debug.Log("MovieTexture-SetVideoUrl");
            ClearAllCmds();
            var newCmd = this.gameObject.AddComponent<SetVideoUrlCmd>();
            newCmd.SetPlayer(this);
            newCmd.SetVideoUrl(videoPath, bFileStream, assetInfoId, onlyAudio);
            this.cmdList.AddLast(newCmd);
        }

        /// <summary>
        /// The final value yielded by GetRealTokenByAssetInfoId.
        /// </summary>
        public class TokenReturnData
        {
            public string token = string.Empty;
        }

        /// <summary>
        /// Stops the current playback and stores the arguments for ReSetVideoUrl, then works out
        /// the URL the player will open. With IsChinaSku set, the URL goes to the player unchanged.
        /// Otherwise the master playlist is downloaded, its first .m3u8 entry is fetched, and the
        /// result is saved as a local playlist with signed segment URLs. It ends with the state at
        /// Prepared and bufferingCount at SHOW_BUFFERING_COUNT.
        /// </summary>
        private IEnumerator SetVideoUrlInternal(string videoPath, bool bFileStream = false, string assetInfoId = "", bool onlyAudio = false)
        {
            Debug.Log("MovieTexture-SetVideoUrlInternal");

            // The stop comes first. It also deletes the previous temp playlist and resets nowIdx,
            // so on Android, iOS and Linux the next temp name gets a new random number. On Windows
            // and macOS the cached m3u8TempPath is kept and the same file is written again.
            StopImmediately();
            this.bFile = false;
            this.videoPath = videoPath;
            this.bFileStream = bFileStream;
            this.assetInfoId = assetInfoId;
            this.onlyAudio = onlyAudio;
			
			
			string realVideoPath = videoPath;
            if (VRMeeting.Version.IsChinaSku) {
                realVideoPath = videoPath;
            }
            else {
                // The base URL is everything up to and including the last slash: "a/b/master.m3u8"
                // gives "a/b/". Without a slash the index is -1 and the base is empty.
                int ChosenIndex = videoPath.LastIndexOf('/');

                var baseUrl = videoPath.Substring(0, ChosenIndex + 1);
                // One token signs the two playlist requests and every segment URL. Its nbf claim
                // is five minutes before now and its exp claim sixty minutes after.
                var jwtToken = GetJwtToken();
        
                string masterM3u8Text = "";
                // ToCoroutine lets the UniTask run inside this iterator. The callback stores the
                // text before the next step reads it.
                yield return DownloadMasterM3u8Playlist(videoPath, jwtToken).ToCoroutine(downloadedText =>{
                    masterM3u8Text = downloadedText;
                });

                string hlsM3u8Text = "";
                yield return ParseMasterM3u8PlaylistToGetTargetMediaM3u8Playlist(baseUrl, masterM3u8Text, jwtToken).ToCoroutine(downloadedText => {
                    hlsM3u8Text = downloadedText;
                });
                

                // The media playlist text becomes a local file, and its path replaces the remote
                // URL.
                string tempM3U8Path = ParseHlsM3u8TextAndSaveToTempFile(baseUrl, jwtToken, hlsM3u8Text);
                realVideoPath = tempM3U8Path;
            }

            // The player opens either the original URL or the local playlist path.
            this.mediaPlayer.SetVideoUrl(realVideoPath, bFileStream, onlyAudio);
            this.nowState = State.Prepared;
            this.bufferingCount = SHOW_BUFFERING_COUNT;
            yield return null;
        }

        /// <summary>
        /// Drops queued Pause, Resume and Play commands, so only the newest play request remains.
        /// Seek and source commands already queued stay ahead of it.
        /// </summary>
        public void Play()
        {
            Debug.Log("MovieTexture-Play");
            ClearCmds(Command.Pause);
            ClearCmds(Command.Resume);
            ClearCmds(Command.Play);
            var newCmd = this.gameObject.AddComponent<PlayCmd>();
            newCmd.SetPlayer(this);
            this.cmdList.AddLast(newCmd);
        }

        /// <summary>
        /// Only Prepared leads to playback. Start and Ended are logged as already playing or ended.
        /// Pause and UninitSource are logged as not prepared. Leaving Pause therefore has to go
        /// through Resume.
        /// </summary>
        private void PlayInternal()
        {
            if (this.nowState == State.Start || this.nowState == State.Ended)
            {
                Debug.Log("MovieTexture - Play -- state error, now state is already in play or ended:" + this.nowState);
                return;
            }
            if (this.nowState != State.Prepared)
            {
                Debug.Log("MovieTexture-Play -- state error, now state is not in Prepared");
                return;
            }

            Debug.Log("MovieTexture-PlayInternal");
            this.mediaPlayer.Play();
            this.nowState = State.Start;
        }

        /// <summary>
        /// Polls once a second. While the player keeps reporting EOF, each poll sets Ended and
        /// raises OnVideoEnded again.
        /// </summary>
        private IEnumerator checkEnded()
        {
            while (true)
            {
                if (mediaPlayer.IsEOF())
                {
                    Debug.Log("MovieTexture--checkEnded set ended: " + this.mediaPlayer.GetCurrentPosition() + ", " + this.mediaPlayer.GetDuration());
                    this.nowState = State.Ended;
                    if (this.OnVideoEnded != null)
                    {
                        OnVideoEnded(this, EventArgs.Empty);
                    }
                }
                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Buffering while in Start: the on event is raised if the count has reached
        /// SHOW_BUFFERING_COUNT, then the count goes up. Any other tick before the first frame also
        /// raises the count. After the first frame, a non-buffering tick with a non-zero count
        /// raises the off event and resets the count to 0. The off event can follow a short stall
        /// that never raised the on event.
        /// </summary>
        private void checkBuffering()
        {
            if (mediaPlayer.IsBuffering() && GetState() == State.Start)
            {
                if (this.bufferingCount >= SHOW_BUFFERING_COUNT)
                {
                    EventBus.TriggerEvent(new IsBuferingEvent(true));
                    if (this.OnBufferingChanged != null)
                    {
                        this.OnBufferingChanged(this, true);
                    }
                }
                this.bufferingCount++;
            }
            else
            {
                // Counting up before the first frame delays the off event until the first frame,
                // and keeps the count at or above the threshold so early buffering reports at
                // once.
                if (!mediaPlayer.IsGetFirstFrame())
                {
                    this.bufferingCount++;
                }
                else if (this.bufferingCount != 0)
                {
                    EventBus.TriggerEvent(new IsBuferingEvent(false));
                    Debug.Log("MovieTexture--OnBufferingChanged false");
                    if (this.OnBufferingChanged != null)
                    {
                        this.OnBufferingChanged(this, false);
                    }
                    this.bufferingCount = 0;
                }
            }
        }

        /// <summary>
        /// Only the newest Seek is kept. It stays behind commands queued before it.
        /// </summary>
        public void Seek(float msec, bool isFast = false)
        {
            Debug.Log("MovieTexture-Seek");
            ClearCmds(Command.Seek);
            var newCmd = this.gameObject.AddComponent<SeekCmd>();
            newCmd.SetPlayer(this);
            newCmd.SetSeekTime(msec);
            newCmd.SetIsFast(isFast);
            this.cmdList.AddLast(newCmd);
        }

        /// <summary>
        /// Any loaded state, including Prepared, Pause and Ended, becomes Start here.
        /// </summary>
        private void SeekInternal(float msec, bool isFast = false)
        {
            if (this.nowState == State.UninitSource)
            {
                Debug.Log("MovieTexture-Seek, you can't do it in UNINIT SOURCE state");
                return;
            }
            this.nowState = State.Start;

            Debug.Log("MovieTexture-SeekInternal to " + msec + " msec");
            this.mediaPlayer.Seek(msec, isFast);
        }

        /// <summary>
        /// Acts at once rather than through the queue. It is ignored when no source is loaded.
        /// </summary>
        public void SetSpeed(float fSpeed)
        {
            if (this.nowState == State.UninitSource)
            {
                Debug.Log("MovieTexture-setSpeed, you can't do it in UNINIT_STATE");
                return;
            }

            Debug.Log("MovieTexture-change speed to " + fSpeed);
            this.mediaPlayer.SetSpeed(fSpeed);
        }

        /// <summary>
        /// A direct call that needs a player.
        /// </summary>
        public void SetMute(bool bMute)
        {
            Debug.Log("MovieTexture-set mute to" + bMute);
            this.mediaPlayer.SetMute(bMute);
        }

        public bool GetMute()
        {
            bool ret = this.mediaPlayer.GetMute();
            Debug.Log("MovieTexture-get mute to" + ret);
            return ret;
        }

        public float GetSpeed()
        {
            Debug.Log("MovieTexture-GetSpeed");
            float ret =  this.mediaPlayer.GetSpeed();
            Debug.Log("MovieTexture-GetSpeed:" + ret);
            return ret;
        }

        /// <summary>
        /// An immediate pause (targetMs of -1) also cancels a pending Resume; a timed pause does
        /// not. In both cases only the newest Pause stays queued.
        /// </summary>
        public void Pause(float targetMs = -1f)
        {
            Debug.Log("MovieTexture-Pause: " + targetMs);
            if (targetMs == -1f)
            {
                ClearCmds(Command.Resume);
            }
            ClearCmds(Command.Pause);
            var newCmd = this.gameObject.AddComponent<PauseCmd>();
            newCmd.SetPlayer(this);
            newCmd.SetPauseTime(targetMs);
            this.cmdList.AddLast(newCmd);
        }

        /// <summary>
        /// An immediate pause acts only from Start and moves the state to Pause. A timed pause goes
        /// straight to the player and leaves nowState unchanged.
        /// </summary>
        public void PauseInternal(float targetMs = -1f)
        {
            if(targetMs == -1f)
            {
                if (this.nowState != State.Start)
                {
                    Debug.Log("MovieTexture - Pause -- state error, now state is not play");
                    return;
                }

                Debug.Log("MovieTexture-PauseInternal");
                this.mediaPlayer.Pause(-1f);
                this.nowState = State.Pause;
            }
            else
            {
                Debug.Log("MovieTexture-Pause with " + targetMs);
                this.mediaPlayer.Pause(targetMs);
            }
        }

        /// <summary>
        /// Cancels pending Resume and Pause commands, so the newest of these requests wins.
        /// </summary>
        public void Resume()
        {

            Debug.Log("MovieTexture-Resume");
            ClearCmds(Command.Resume);
            ClearCmds(Command.Pause);
            var newCmd = this.gameObject.AddComponent<ResumeCmd>();
            newCmd.SetPlayer(this);
            this.cmdList.AddLast(newCmd);
        }

        /// <summary>
        /// Acts only from Pause and returns the state to Start.
        /// </summary>
        private void ResumeInternal()
        {
            if (this.nowState != State.Pause)
            {
                Debug.Log("MovieTexture - Resume -- state error, now state is not Pause");
                return;
            }

            Debug.Log("MovieTexture-ResumeInternal");
            this.mediaPlayer.Resume();
            this.nowState = State.Start;
        }

        /// <summary>
        /// Drops everything pending and asks the running command to stop, then queues the stop
        /// itself. The stop therefore runs only after the running command returns, and up to half a
        /// second later.
        /// </summary>
        public void Stop()
        {
            Debug.Log("MovieTexture-Stop");
            ClearAllCmds();
            var newCmd = this.gameObject.AddComponent<StopCmd>();
            newCmd.SetPlayer(this);
            this.cmdList.AddLast(newCmd);
        }

        /// <summary>
        /// Bypasses the queue. Besides stopping the player, it deletes the temp playlist once one
        /// has been named, and sets nowIdx to -1 so the next mobile or Linux temp name uses a new
        /// random number. A failed delete is only logged. Without a player it does nothing and
        /// leaves nowState as it was.
        /// </summary>
        public void StopImmediately()
        {
            Debug.Log("MovieTexture-StopImmediately");
            if (this.mediaPlayer != null)
            {
                this.mediaPlayer.Stop();
                this.nowState = State.UninitSource;
                if (!string.IsNullOrEmpty(m3u8TempPath)) {
                    try {
                        File.Delete(m3u8TempPath);
                    }
                    catch (Exception ex) {
                        Debug.LogWarning("MovieTexture-StopImmediately: delete tempFile error:" + ex);
                    }
                    nowIdx = -1;
                }
            }
        }

        /// <summary>
        /// Also drops pending commands and always reports buffering as off. The count is then reset
        /// to 0, so checkBuffering does not send another off event after the first frame.
        /// </summary>
        public void StopImmediatelyAndClear()
        {
            Debug.Log("MovieTexture-StopImmediatelyAndClear");
            ClearAllCmds();
            StopImmediately();
            if (this.OnBufferingChanged != null)
            {
                this.OnBufferingChanged(this, false);
            }
            this.bufferingCount = 0;
        }

        

        /// <summary>
        /// Used by PlayCmd retries. It bypasses the queue and repeats SetVideoUrlInternal with the
        /// stored arguments, after raising OnResetVideoUrl.
        /// </summary>
        public IEnumerator ReSetVideoUrl()
        {

            Debug.Log("MovieTexture-ReSetVideoUrl");
            if (this.OnResetVideoUrl != null)
            {
                this.OnResetVideoUrl(this, EventArgs.Empty);
            }
            yield return StartCoroutine(this.SetVideoUrlInternal(this.videoPath, this.bFileStream, this.assetInfoId, this.onlyAudio));
        }

        /// <summary>
        /// True only in Start while the player is not buffering.
        /// </summary>
        public bool IsPlaying()
        {
            if(GetState() == State.Start && !IsBuffering())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Paused counts as started, as well as Start.
        /// </summary>
        public bool IsStart()
        {
            if(GetState() == State.Start || GetState() == State.Pause)
            {
                return true;
            }
            return false;
        }


        public void SetLooping(bool bLoop)
        {
            Debug.Log("MovieTexture-SetLooping:" + bLoop);
            mediaPlayer.SetLooping(bLoop);
        }

        public bool IsLooping()
        {
            Debug.Log("MovieTexture-IsLooping");
            bool ret = mediaPlayer.IsLooping();
            Debug.Log("MovieTexture-IsLooping:" + ret);
            return ret;
        }

        /// <summary>
        /// Returns 0 when no source is loaded; otherwise returns the player's value.
        /// </summary>
        public float GetDuration()
        {
            if (nowState == State.UninitSource)
            {
                return 0;
            }
            return mediaPlayer.GetDuration();
        }

        /// <summary>
        /// Returns 0 when no source is loaded, so callers such as the debug panel can poll it in
        /// any state.
        /// </summary>
        public float GetCurrentPosition()
        {
            if (nowState == State.UninitSource)
            {
                return 0;
            }
            return mediaPlayer.GetCurrentPosition();
        }

        public void SetVolume(float volume)
        {
            Debug.Log("[MovieTexture] SetVolume");
            mediaPlayer.SetVolume(volume);
            Debug.Log("[MovieTexture] SetVolume:" + volume);
        }

        /// <summary>
        /// The bool test uses Unity's Object conversion, which is also false for a destroyed
        /// player.
        /// </summary>
        public float GetVolume()
        {
            if (!mediaPlayer)
            {
                return 0;
            }
            return mediaPlayer.GetVolume();
        }

        public bool IsBuffering()
        {
            return mediaPlayer && mediaPlayer.IsBuffering();
        }

        public long GetBufferedPos()
        {
            return mediaPlayer ? mediaPlayer.GetBufferedPos() : 0;
        }

        public long GetBufferedPercentage()
        {
            return mediaPlayer ? mediaPlayer.GetBufferedPercentage() : 0;
        }

        public int GetWidth()
        {
            return mediaPlayer ? mediaPlayer.GetWidth() : 0;
        }

        public int GetHeight()
        {
            return mediaPlayer ? mediaPlayer.GetHeight() : 0;
        }

        /// <summary>
        /// Returns true when there is no player.
        /// </summary>
        public bool IsGetFirstFrame()
        {
            return mediaPlayer ? mediaPlayer.IsGetFirstFrame() : true;
        }

        public Texture2D GetTexture()
        {
            return mediaPlayer ? mediaPlayer.GetTexture() : null;
        }

		/// <summary>
		/// Stores the result in the static field shared by all instances.
		/// </summary>
		public void NetworkPingCallback(string result)
        {
            network_Ping_stat = result;
        }

        /// <summary>
        /// Needs a player; there is no null check.
        /// </summary>
        public bool HasMediaDecoderDisplayObj()
        {
            return this.mediaPlayer.HasMediaDecoderDisplayObj();
        }

        /// <summary>
        /// Lets the player set the state directly, bypassing the queue and the checks in the
        /// Internal methods.
        /// </summary>
        public void onStateChange(State state)
        {
            Debug.Log("[MovieTexture] onStateChange " + state);
            this.nowState = state;
        }

        /// <summary>
        /// Result of ParseM3U8AndCheckAESEncrypt. ParseAndSaveToTempFile then rewrites it in place.
        /// </summary>
        public class M3U8ReturnData
        {
            public bool isAESEncrypt = false;
            public string resultText = string.Empty;
            public string qualityLevel = string.Empty;
            public string uriVideo = string.Empty;
        }

        /// <summary>
        /// Sends two requests with a 5-second timeout each: the manifest, then the playlist named
        /// on its second-to-last line, resolved against uriVideo. Any failure yields data with
        /// isAESEncrypt set to false. The playlist counts as encrypted when its text contains
        /// "URI". The data is the last value yielded, so it can be read from
        /// CoroutineWithData.result.
        /// </summary>
        private IEnumerator ParseM3U8AndCheckAESEncrypt(string uriPath, bool onlyAudio = false)
        {
            M3U8ReturnData returnData = new M3U8ReturnData();
            Debug.Log("[MovieTexture][ParseM3U8AndCheckAESEncrypt]");

            if (onlyAudio)
            {
                // Replaces every occurrence of "false" in the path with "true", not just one.
                uriPath = uriPath.Replace("false", "true");
            }

            var TheUrl = ReplaceVideoNameWithURLEncodeByFirstPath(uriPath);
            UnityWebRequest tempRequest = UnityWebRequest.Get(TheUrl);
            tempRequest.timeout = 5;
            yield return tempRequest.SendWebRequest();
            if (tempRequest.isNetworkError || tempRequest.isHttpError)
            {
                Debug.LogWarning("[MovieTexture][ParseM3U8AndCheckAESEncrypt]" + tempRequest.error);
                returnData.isAESEncrypt = false;
                yield return returnData;
                yield break;
            }

            string result = tempRequest.downloadHandler.text;
            // The second-to-last line is used because a trailing newline leaves an empty last
            // element.
            string nowLastLine = GetLastLineFromResult(result);
            returnData.uriVideo = GetUriVideoPathFromUri(uriPath);
            returnData.qualityLevel = GetQualitylevelFromLastLine(nowLastLine);

            // Spaces are sent as %20 instead of +, and the escaped carriage return "%0d" is
            // removed from the line.
            var url = ReplaceVideoNameWithURLEncodeByUriVideo(returnData.uriVideo) + UnityWebRequest.EscapeURL(nowLastLine).Replace("+", "%20").Replace("%0d", "");
            UnityWebRequest tempRequestSecond = UnityWebRequest.Get(url);
            tempRequestSecond.timeout = 5;
            yield return tempRequestSecond.SendWebRequest();
            if (tempRequestSecond.isNetworkError || tempRequestSecond.isHttpError)
            {
                Debug.LogWarning("[MovieTexture][ParseM3U8AndCheckAESEncrypt] second " + tempRequestSecond.error);
                returnData.isAESEncrypt = false;
                yield return returnData;
                yield break;
            }
            returnData.resultText = tempRequestSecond.downloadHandler.text;
            if (returnData.resultText.Contains("URI"))
            {
                returnData.isAESEncrypt = true;

                Debug.Log("[MovieTexture][ParseM3U8AndCheckAESEncrypt] IsAESEncrypt set true");
                yield return returnData;
                yield break;
            }

            returnData.isAESEncrypt = false;
            Debug.Log("[MovieTexture][ParseM3U8AndCheckAESEncrypt] IsAESEncrypt set false");
            yield return returnData;
        }

        /// <summary>
        /// Takes as the video name the path segment that ends one character before "manifest",
        /// unescapes it fully, re-escapes it with %20 for spaces, and puts it back. For example,
        /// "a/b/My Video/manifest" gives "My Video", and the result is "a/b/My%20Video/manifest".
        /// The path must contain "manifest" after at least one preceding segment.
        /// </summary>
        private string ReplaceVideoNameWithURLEncodeByFirstPath(string oriPath)
        {
            int ChosenIndex = oriPath.IndexOf("manifest") - 1;
            int videoNameFirstCount = oriPath.Substring(0, ChosenIndex).LastIndexOf("/") + 1;
            int nameLength = ChosenIndex - videoNameFirstCount;
            string videoName = oriPath.Substring(videoNameFirstCount, nameLength);
            Debug.Log("[MovieTexture][ReplaceVideoNameWithURLEncode]");

            videoName = GetUrlUnEscape(videoName);
            string result = UnityWebRequest.EscapeURL(videoName).Replace("+", "%20");
            oriPath = oriPath.Replace(videoName, result);

            return oriPath;
        }

        /// <summary>
        /// Unescapes repeatedly until the text stops changing, with at most six passes. For
        /// example, "a%2520b" becomes "a%20b" and then "a b".
        /// </summary>
        public string GetUrlUnEscape(string videoName)
        {
            string tempVideoName = videoName;
            string resultVideoName = string.Empty;
            int maxFor = 5;
            int forCount = 0;
            while (true)
            {
                resultVideoName = UnityWebRequest.UnEscapeURL(tempVideoName);
                if (resultVideoName == tempVideoName || forCount >= maxFor)
                {
                    break;
                }
                tempVideoName = resultVideoName;
                forCount++;
            }

            Debug.Log("[MovieTexture][GetUrlUnEscape] result");
            return resultVideoName;
        }

        /// <summary>
        /// The name ends one character before the last slash. For example, "a/b/My Video/" gives
        /// "My Vide", which is replaced by "My%20Vide", so the result is "a/b/My%20Video/".
        /// </summary>
        private string ReplaceVideoNameWithURLEncodeByUriVideo(string uriVideo)
        {
            int ChosenIndex = uriVideo.LastIndexOf("/") - 1;
            int videoNameFirstCount = uriVideo.Substring(0, ChosenIndex).LastIndexOf("/") + 1;
            int nameLength = ChosenIndex - videoNameFirstCount;
            string videoName = uriVideo.Substring(videoNameFirstCount, nameLength);

            videoName = GetUrlUnEscape(videoName);
            string result = UnityWebRequest.EscapeURL(videoName).Replace("+", "%20");
            uriVideo = uriVideo.Replace(videoName, result);

            return uriVideo;
        }

        /// <summary>
        /// The text must contain at least one newline; otherwise the index is -1 and the lookup
        /// throws.
        /// </summary>
        private string GetLastLineFromResult(string firstResultText)
        {
            string[] lastLines = firstResultText.Split('\n');
            return lastLines[lastLines.Length - 2];
        }

        /// <summary>
        /// Returns the text before the first slash, so "720p/index.m3u8" gives "720p". A line with
        /// no slash makes Substring throw.
        /// </summary>
        private string GetQualitylevelFromLastLine(string nowLastLine)
        {
            int index = nowLastLine.IndexOf('/');
            return nowLastLine.Substring(0, index);
        }

        /// <summary>
        /// Trims trailing slashes, then cuts after the last remaining slash and keeps it. For
        /// example, "a/b/c/" gives "a/b/".
        /// </summary>
        private string GetUriVideoPathFromUri(string uriPath)
        {
            string tempUriVideo = uriPath.TrimEnd('/');
            return tempUriVideo.Remove(tempUriVideo.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Escapes the URI, adds the token as the jwt query parameter, and waits for the request to
        /// finish, with a 5-second timeout. On a connection or protocol error, it logs a warning
        /// and then returns the handler's text. Empty text leads the next step to find no playlist
        /// entry.
        /// </summary>
        private async UniTask<string> DownloadMasterM3u8Playlist(string masterM3u8Uri, string jwtToken) {
            Debug.Log("[MovieTexture][DownloadMasterM3u8Playlist]");
            // The token is appended after "?", so the URI is expected to carry no query string of
            // its own.
            string uriWithJwt = Uri.EscapeUriString(masterM3u8Uri) + "?jwt=" + jwtToken;
            UnityWebRequest webRequest = UnityWebRequest.Get(uriWithJwt);
            webRequest.timeout = 5;
            UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();
            await UniTask.WaitUntil(() => operation.isDone);
            if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError) {
                Debug.LogWarning("[MovieTexture][DownloadMasterM3u8Playlist]" + webRequest.error);
                await UniTask.FromResult(webRequest.error);
            }
            return webRequest.downloadHandler.text;
        }

        /// <summary>
        /// Picks the first line that ends in ".m3u8", resolves it against baseUrl, and downloads it
        /// the same way as the master playlist. A master line "720p/index.m3u8" fetches baseUrl
        /// plus that name. Returns an empty string when there is no such line, including when the
        /// master text is null.
        /// </summary>
        private async UniTask<string> ParseMasterM3u8PlaylistToGetTargetMediaM3u8Playlist(string baseUrl, string masterM3u8Text, string jwtToken) {
            Debug.Log("[MovieTexture][ParseMasterM3u8PlaylistToGetTargetMediaM3u8Playlist]");
            var hlsTargetFilename = (masterM3u8Text ?? string.Empty).Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Where(x => x.EndsWith(".m3u8")).FirstOrDefault();
            if (string.IsNullOrEmpty(hlsTargetFilename)) {
                Debug.LogError("[MovieTexture][ParseMasterM3u8PlaylistToGetTargetMediaM3u8Playlist] hlsTargetFilename no value");
                return string.Empty;
            }

            var hlsTargetUri = baseUrl + hlsTargetFilename;
            string uriWithJwt = Uri.EscapeUriString(hlsTargetUri) + "?jwt=" + jwtToken;
            UnityWebRequest webRequest = UnityWebRequest.Get(uriWithJwt);
            webRequest.timeout = 5;
            UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();
            await UniTask.WaitUntil(() => operation.isDone);
            if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError) {
                Debug.LogWarning("[MovieTexture][ParseMasterM3u8PlaylistToGetTargetMediaM3u8Playlist]" + webRequest.error);
                await UniTask.FromResult(webRequest.error);
            }
            return webRequest.downloadHandler.text;
        }

        /// <summary>
        /// Copies each line, replacing every line that ends in ".ts" with baseUrl, the escaped
        /// name, "?jwt=" and the token, so the player can fetch segments from a local file. For
        /// example, "seg0.ts" becomes baseUrl + "seg0.ts?jwt=..." Segments are resolved against the
        /// master playlist's directory. A write failure is only logged, and the path is still
        /// returned.
        /// </summary>
        private string ParseHlsM3u8TextAndSaveToTempFile(string baseUrl, string jwtToken, string hlsM3u8Text)
        {
            Debug.Log("[MovieTexture][ParseHlsM3u8TextAndSaveToTempFile]");
            var tempM3U8Path = GetTempM3U8Path();
			var lines = hlsM3u8Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            var sb = new StringBuilder();
			foreach (var item in lines) {
                if (!item.EndsWith(".ts")) {
                    sb.AppendLine(item);
                    continue;
                }
                var theFileName = item;
				var theUrl = baseUrl + Uri.EscapeUriString(theFileName) + "?jwt=" + jwtToken;
                sb.AppendLine(theUrl);
            }
            try
            {
                File.WriteAllText(tempM3U8Path, sb.ToString());
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[MovieTexture][ParseHlsM3u8TextAndSaveToTempFile] WriteAllText error:" + ex);
            }
            return tempM3U8Path;
        }

        /// <summary>
        /// Builds an HS256 token with nbf, exp, iss and aud claims, using the local clock for both
        /// times.
        /// </summary>
        private string GetJwtToken()
        {
            Dictionary<string, object> payload =
                        new Dictionary<string, object>() {
                            { "nbf", DateTime.Now.AddMinutes(-5) },
                            { "exp", DateTime.Now.AddMinutes(60) },
                            { "iss", "vsyncIssuer" },
                            { "aud", "vsyncAudience" },
                        };
            string key = "YOUR_JWT_SIGNING_KEY";
            string token = JsonWebToken.Encode(payload, key, JwtHashAlgorithm.HS256);
            return token;
        }

        /// <summary>
        /// Takes the first quoted string in resultText, appends "&amp;token=" and the token, and
        /// replaces every quoted string with that single value. It then rebuilds uriVideo with its
        /// last segment re-escaped, and replaces each "Fragments" with the absolute prefix uriVideo
        /// + qualityLevel + "/Fragments". It returns videoPath unchanged when there is no quoted
        /// string, and it changes returnData.uriVideo in place.
        /// </summary>
        private string ParseAndSaveToTempFile(string videoPath, string token, M3U8ReturnData returnData)
        {
            //修改下载金钥量URL
            MatchCollection matchesResultText = Regex.Matches(returnData.resultText, "\"([^\"]*)\"");
            if (matchesResultText.Count == 0)
            {
                Debug.LogWarning("[MovieTexture][ParseAndSaveToTempFile] no match pattern !!!!!");
                return videoPath;
            }

            int idx = 0;
            char[] charsToTrim = { '"' };
            string newKeyUrlLine = "\"" + matchesResultText[idx].Value.Trim(charsToTrim) + "&token=" + token + "\"";
            string newReturnDataResultText = Regex.Replace(returnData.resultText, "\"([^\"]*)\"", newKeyUrlLine);
            returnData.uriVideo = returnData.uriVideo.TrimEnd('/');
            int firstUriCountIndex = returnData.uriVideo.LastIndexOf('/');
            string nameString = returnData.uriVideo.Substring(firstUriCountIndex, returnData.uriVideo.Length - firstUriCountIndex).TrimStart('/');
            returnData.uriVideo = returnData.uriVideo.Remove(returnData.uriVideo.LastIndexOf('/') + 1);

            nameString = GetUrlUnEscape(nameString);
            string newNameString = UnityWebRequest.EscapeURL(nameString).Replace("+", "%20");
            returnData.uriVideo = returnData.uriVideo + newNameString + "/";

            newKeyUrlLine = returnData.uriVideo + returnData.qualityLevel + "/Fragments";
            newReturnDataResultText = Regex.Replace(newReturnDataResultText, "Fragments", newKeyUrlLine);

            var tempM3U8Path = GetTempM3U8Path();
            Debug.Log("[MovieTexture][ParseAndSaveToTempFile] GetTempM3U8Path");
            try
            {
                File.WriteAllText(tempM3U8Path, newReturnDataResultText);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[MovieTexture][ParseAndSaveToTempFile] WriteAllText error:" + ex);
            }

            return tempM3U8Path;
        }

        /// <summary>
        /// Windows API that writes the 8.3 short form of an existing path into shortPath.
        /// GetTempM3U8Path uses it.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)] string path
            , [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath
            , int shortPathLength);

        /// <summary>
        /// Path of the current temp playlist. On Windows and macOS it is computed once while empty
        /// and then reused.
        /// </summary>
        private string m3u8TempPath = "";
        /// <summary>
        /// A value of -1 means the next GetTempM3U8Path call picks a new random suffix.
        /// StopImmediately sets it back after deleting the file.
        /// </summary>
        private int nowIdx = -1;
		private StringBuilder shortPath;
		
		
        /// <summary>
        /// On Android, iOS and Linux the path is rebuilt on every call from persistentDataPath and
        /// nowIdx, for example persistentDataPath + "/temp123.m3u8". On Windows and macOS players
        /// and editors, the first call creates the empty file and stores the short path into
        /// m3u8TempPath; later calls return it unchanged. The file is created first because
        /// GetShortPathName resolves only existing paths. The buffer holds the full path plus a
        /// terminator. Other platforms get whatever m3u8TempPath holds.
        /// </summary>
        public string GetTempM3U8Path()
        {
            if(nowIdx == -1)
            {
                nowIdx = rnd.Next();
            }
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.LinuxPlayer)
            {
                m3u8TempPath = Application.persistentDataPath + "/temp" + nowIdx + ".m3u8";
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                if (string.IsNullOrEmpty(m3u8TempPath))
                {
                    string FilePath = Application.persistentDataPath + "/temp" + nowIdx + ".m3u8";
                    FileStream tempway = File.Create(FilePath);
                    tempway.Close();

                    shortPath = null;
                    shortPath = new StringBuilder(FilePath.Length + 1);
                    GetShortPathName(FilePath, shortPath, shortPath.Capacity);
                    m3u8TempPath = shortPath.ToString();
                    Debug.Log("[MovieTexture][GetTempM3U8Path]");
                }
            }
            return m3u8TempPath;
        }



        
        
        /// <summary>
        /// Written by the token callbacks, and read once isGetResponse is true.
        /// </summary>
        private string realToken = "";
        /// <summary>
        /// Sends the media token request, then yields each frame until either callback fires. It
        /// finally yields a TokenReturnData holding the token, which is empty on failure, as its
        /// last value for CoroutineWithData.
        /// </summary>
        private IEnumerator GetRealTokenByAssetInfoId(string assetInfoId)
        {
            var helper = new VRMeeting.VrMeetingWebServiceHelper();
            isGetResponse = false;
            realToken = "";
            helper.GetMediaTokenRequest(assetInfoId, OnGetRealTokenByAssetInfoIdSuccess, OnGetRealTokenByAssetInfoIdFail);
            while (isGetResponse == false)
            {
                yield return null;
            }
            var returnData = new TokenReturnData();
            returnData.token = realToken;
            yield return returnData;
        }

        private void OnGetRealTokenByAssetInfoIdSuccess(string token)
        {
            Debug.Log("[MovieTexture] OnGetRealTokenByAssetInfoIdSuccess");
            isGetResponse = true;
            // Escapes "=" and "&" so the token can sit inside a query value without splitting it.
            // Every occurrence is replaced.
            token = Regex.Replace(token, "=", "%3D");
            token = Regex.Replace(token, "&", "%26");
            Debug.Log("[MovieTexture] OnGetRealTokenByAssetInfoIdSuccess - final");
            realToken = token;
        }

        private void OnGetRealTokenByAssetInfoIdFail(string errorMsg)
        {
            Debug.LogError("[MovieTexture] OnGetRealTokenByAssetInfoIdFail: " + errorMsg);
            isGetResponse = true;
            realToken = "";
        }

        /// end tokenApi



        public void addRenderFirstFrameEvent(UnityAction action)
        {
            // Adds the listener to the player's UnityEvent; needs Init first.
            this.mediaPlayer.onRenderFirstFrame.AddListener(action);
        }

        public void removeRenderFirstFrameEvent(UnityAction action)
        {
            // Skipped without a player, because PlayCmd.OnDestroy can run after UnInit has
            // released it.
            if (mediaPlayer)
            {
                this.mediaPlayer.onRenderFirstFrame.RemoveListener(action);
            }
        }

        public void RemoveAllRenderFirstFrameEvent() {
            this.mediaPlayer.onRenderFirstFrame.RemoveAllListeners();
        }

        /// <summary>
        /// Ignored without a player. Handlers attach to the current player instance, so after a new
        /// Init they must be added again.
        /// </summary>
        public void AddErrorEvent(EventHandler<IMediaPlayer.ErrorCode> handler)
        {
            if (mediaPlayer)
            {
                this.mediaPlayer.onError += handler;
            }
        }
        public void RemoveErrorEvent(EventHandler<IMediaPlayer.ErrorCode> handler)
        {
            if (mediaPlayer)
            {
                this.mediaPlayer.onError -= handler;
            }
        }
        /// <summary>
        /// Removes every error handler, including those added by other callers; needs a player.
        /// </summary>
        public void RemoveAllErrorEvent() {
            this.mediaPlayer.onError = null;
        }
    
        /// <summary>
        /// Raised with true or false by checkBuffering, and with false by StopImmediatelyAndClear.
        /// </summary>
        public EventHandler<bool> OnBufferingChanged;
        /// <summary>
        /// Raised by ReSetVideoUrl before each reload.
        /// </summary>
        public EventHandler OnResetVideoUrl;
        /// <summary>
        /// Raised by checkEnded on every one-second poll while the player reports EOF.
        /// </summary>
        public EventHandler OnVideoEnded;

        /// <summary>
        /// Runs an iterator on owner and keeps the latest value it yielded in result. After the
        /// coroutine ends, result holds the final value, such as an M3U8ReturnData or a
        /// TokenReturnData.
        /// </summary>
        public class CoroutineWithData
        {
            public Coroutine coroutine { get; private set; }
            public object result;
            IEnumerator target;
            public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
            {
                this.target = target;
                this.coroutine = owner.StartCoroutine(Run());
            }

            /// <summary>
            /// Each value is also passed on to Unity, so yielded web requests and waits still pause
            /// the coroutine. result holds the data object only after the last step.
            /// </summary>
            IEnumerator Run()
            {
                while (target.MoveNext())
                {
                    result = target.Current;
                    yield return result;
                }
            }
        }
    }
}
