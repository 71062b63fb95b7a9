/*
 * Models the reactions a custom scene can run as a small class tree. A base class holds an
 * InteractType, one subclass per enum value carries the object it acts on, and a TimeLine subclass
 * of each adds startTime. Each direct subclass's constructor stamps its own enum value, so a
 * reader can switch on interactType instead of testing types. The TimeLine classes inherit that
 * constructor and so share their parent's value.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace GarveRex.Models
{
    /// <summary>
    /// Ten values, one per direct subclass of InteractReaction; a new value needs a matching
    /// subclass whose constructor sets it.
    /// </summary>
    public enum InteractType
    {
        PlayVideo,
        StopVideo,
        PlayAudio,
        StopAudio,
        CreateWeb,
        CloseWeb,
        ShowObject,
        HideObject,
        PlayAnimatior,
        StopAnimatior
    }

    /// <summary>
    /// What a custom scene's button, area trigger or timeline does to one of the author's objects; each kind sets its
    /// interactType. The TimeLine kinds add the second of the timeline at which they act.
    /// </summary>
    [Serializable]
    public class InteractReaction
    {
        /// <summary>
        /// Nothing sets this field, so a base instance made directly holds PlayVideo, the first
        /// enum value.
        /// </summary>
        public InteractType interactType;
    }

    [Serializable]
    public class PlayVideo : InteractReaction
    {
        /// <summary>
        /// Each Play and Stop pair points at the same kind of component, so two reactions can start
        /// and stop one object.
        /// </summary>
        public VideoPlayer videoPlayer;

        public PlayVideo() { interactType = InteractType.PlayVideo; }
    }

    [Serializable]
    public class StopVideo : InteractReaction
    {
        public VideoPlayer videoPlayer;

        public StopVideo() { interactType = InteractType.StopVideo; }
    }

    [Serializable]
    public class PlayAudio : InteractReaction
    {
        public AudioSource audioSource;

        public PlayAudio() { interactType = InteractType.PlayAudio; }
    }

    [Serializable]
    public class StopAudio : InteractReaction
    {
        public AudioSource audioSource;

        public StopAudio() { interactType = InteractType.StopAudio; }
    }

    [Serializable]
    public class CreateWeb : InteractReaction
    {
        public GameObject webObject;
        public string url;

        public CreateWeb() { interactType = InteractType.CreateWeb; }
    }

    [Serializable]
    public class CloseWeb : InteractReaction
    {
        public GameObject webObject;

        public CloseWeb() { interactType = InteractType.CloseWeb; }
    }

    [Serializable]
    public class ShowObject : InteractReaction
    {
        public GameObject theObject;

        public ShowObject() { interactType = InteractType.ShowObject; }
    }

    [Serializable]
    public class HideObject : InteractReaction
    {
        public GameObject theObject;

        public HideObject() { interactType = InteractType.HideObject; }
    }

    [Serializable]
    public class PlayAnimatior : InteractReaction
    {
        public Animator animator;
        /// <summary>
        /// PlayAnimatior keeps two state name strings, while StopAnimatior keeps only stateDefault.
        /// </summary>
        public string stateDefault;
        public string statePlay;

        public PlayAnimatior() { interactType = InteractType.PlayAnimatior; }
    }

    [Serializable]
    public class StopAnimatior : InteractReaction
    {
        public Animator animator;
        public string stateDefault;

        public StopAnimatior() { interactType = InteractType.StopAnimatior; }
    }

    [Serializable]
    public class TimeLinePlayVideo : PlayVideo
    {
        /// <summary>
        /// An unbounded float; nothing here orders, limits or checks it.
        /// </summary>
        public float startTime;
    }

    /// <summary>
    /// This class derives from StopVideo, so its interactType is StopVideo despite the word Close
    /// in its name.
    /// </summary>
    [Serializable]
    public class TimeLineCloseVideo : StopVideo
    {
        public float startTime;
    }

    [Serializable]
    public class TimeLinePlayAudio : PlayAudio
    {
        public float startTime;
    }

    [Serializable]
    public class TimeLineStopAudio : StopAudio
    {
        public float startTime;
    }

    [Serializable]
    public class TimeLineCreateWeb : CreateWeb
    {
        public float startTime;
    }

    [Serializable]
    public class TimeLineCloseWeb : CloseWeb
    {
        public float startTime;
    }

    [Serializable]
    public class TimeLineShowObject : ShowObject
    {
        public float startTime;
    }

    [Serializable]
    public class TimeLineHideObject : HideObject
    {
        public float startTime;
    }

    /// <summary>
    /// Inherits stateDefault and statePlay along with the PlayAnimatior type.
    /// </summary>
    [Serializable]
    public class TimeLinePlayAnimatior : PlayAnimatior
    {
        public float startTime;
    }

    [Serializable]
    public class TimeLineStopAnimatior : StopAnimatior
    {
        public float startTime;
    }
}
