// Stand-in for the native video player plug-in behind JalveVik.MovieTexture: plays nothing; keeps the source, time, state and the events a player gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace JalveVik
{
    public class IMediaPlayer : MonoBehaviour
    {
        public enum StreamProtocol
        {
            HLS,
            RTSP
        }

        public enum ErrorCode
        {
            OpenFailed
        }

        public GameObject movieTextureObj;
        public UnityEvent onRenderFirstFrame = new UnityEvent();
        public EventHandler<ErrorCode> onError;

        private readonly List<GameObject> displayObjs = new List<GameObject>();
        private readonly Texture2D texture = new Texture2D(2, 2);
        private bool playing;
        private bool firstFrame;
        private bool looping;
        private bool mute;
        private float volume;
        private float speed = 1f;
        private float positionMs;
        private float durationMs;

        public static IMediaPlayer CreateInstance(GameObject owner, string name, MonoBehaviour movieTexture, StreamProtocol protocol)
        {
            return owner.AddComponent<IMediaPlayer>();
        }

        public void Init()
        {
        }

        public void UnInit()
        {
            playing = false;
            displayObjs.Clear();
        }

        public void SetVideoSource(string path)
        {
            Open(path);
        }

        public void SetVideoUrl(string url, bool fileStream, bool onlyAudio)
        {
            Open(url);
        }

        /// <summary>The length of a source is what its HLS playlist lists (#EXTINF); other sources have none.</summary>
        private void Open(string source)
        {
            playing = false;
            firstFrame = false;
            positionMs = 0f;
            durationMs = source != null && File.Exists(source)
                ? File.ReadAllLines(source).Where(l => l.StartsWith("#EXTINF:")).Sum(l => float.Parse(l.Substring(8).Split(',')[0], System.Globalization.CultureInfo.InvariantCulture)) * 1000f
                : 0f;
        }

        private void Update()
        {
            if (!playing) return;
            if (!firstFrame)
            {
                firstFrame = true;
                onRenderFirstFrame.Invoke();
            }
            positionMs += Time.deltaTime * 1000f * speed;
            if (durationMs > 0f && positionMs >= durationMs)
            {
                positionMs = looping ? 0f : durationMs;
                playing = looping;
            }
        }

        public void Play() => playing = true;
        public void Pause(float targetMs)
        {
            if (targetMs < 0f) playing = false;
            else positionMs = targetMs;
        }
        public void Resume() => playing = true;
        public void Stop()
        {
            playing = false;
            firstFrame = false;
            positionMs = 0f;
        }
        public void Seek(float msec, bool isFast) => positionMs = msec;
        public bool IsEOF() => durationMs > 0f && positionMs >= durationMs;
        public float GetCurrentPosition() => positionMs;
        public float GetDuration() => durationMs;
        public bool IsBuffering() => false;
        public bool IsGetFirstFrame() => firstFrame;
        public long GetBufferedPos() => (long)durationMs;
        public long GetBufferedPercentage() => durationMs > 0f ? 100 : 0;
        public void SetSpeed(float fSpeed) => speed = fSpeed;
        public float GetSpeed() => speed;
        public void SetMute(bool bMute) => mute = bMute;
        public bool GetMute() => mute;
        public void SetVolume(float fVolume) => volume = fVolume;
        public float GetVolume() => volume;
        public void SetLooping(bool bLoop) => looping = bLoop;
        public bool IsLooping() => looping;
        public int GetWidth() => texture.width;
        public int GetHeight() => texture.height;
        public Texture2D GetTexture() => texture;
        public Color GetVideoTexturePixel(int x, int y) => Color.black;
        public void IssuePluginEvent() { }
        public void SetVideoMaterial() { }

        public void SetTextureToVideoTexture(GameObject obj, int index)
        {
            if (!displayObjs.Contains(obj)) displayObjs.Add(obj);
            obj.GetComponent<Renderer>().material.mainTexture = texture;
        }

        public void RemoveDisplayObj(GameObject obj) => displayObjs.Remove(obj);
        public void RemoveAllDisplayObj() => displayObjs.Clear();
        public bool HasMediaDecoderDisplayObj() => displayObjs.Count > 0;
    }
}
