// Stand-in for the Microsoft.CognitiveServices.Speech configuration classes, properties and enums.
using System;
using System.Collections.Generic;

namespace Microsoft.CognitiveServices.Speech
{
    /// <summary>
    /// The stub holds only five ids, numbered from 0, while the SDK's PropertyId has many more,
    /// numbered from 1000 upward, so casting one to int gives other numbers here.
    /// </summary>
    public enum PropertyId
    {
        SpeechServiceConnection_LanguageIdMode,
        SpeechServiceConnection_AutoDetectSourceLanguageResult,
        Speech_SegmentationSilenceTimeoutMs,
        SpeechServiceResponse_SynthesisFirstByteLatencyMs,
        SpeechServiceResponse_SynthesisFinishLatencyMs,
    }

    public enum OutputFormat
    {
        Simple = 0,
        Detailed = 1,
    }

    public enum SpeechSynthesisOutputFormat
    {
        Raw16Khz16BitMonoPcm = 2,
    }

    public enum ResultReason
    {
        NoMatch = 0,
        Canceled = 1,
        RecognizingSpeech = 2,
        RecognizedSpeech = 3,
        TranslatedSpeech = 7,
        SynthesizingAudioCompleted = 10,
    }

    public enum CancellationReason
    {
        Error = 1,
        EndOfStream = 2,
        CancelledByUser = 3,
    }

    public enum CancellationErrorCode
    {
        NoError = 0,
        AuthenticationFailure = 1,
        RuntimeError = 9,
    }

    public class PropertyCollection
    {
        private readonly Dictionary<PropertyId, string> values = new Dictionary<PropertyId, string>();

        public string GetProperty(PropertyId id)
        {
            return values.TryGetValue(id, out string value) ? value : "";
        }

        public void SetProperty(PropertyId id, string value)
        {
            values[id] = value;
        }
    }

    /// <summary>
    /// The stub lets a SpeechConfig be built with new, unlike the SDK, whose constructors are not
    /// public and whose configs come only from the From... factories.
    /// </summary>
    public class SpeechConfig
    {
        internal readonly PropertyCollection Properties = new PropertyCollection();
        internal string SubscriptionKey;
        internal string Region;
        internal Uri Endpoint;

        /// <summary>
        /// Unlike the SDK, which keeps the recognition language, voice and token as entries of its
        /// property collection, the stub keeps them as plain properties that never reach
        /// Properties.
        /// </summary>
        public string SpeechRecognitionLanguage { get; set; }
        public string SpeechSynthesisVoiceName { get; set; }
        public string AuthorizationToken { get; set; }
        public OutputFormat OutputFormat { get; set; }
        internal SpeechSynthesisOutputFormat SynthesisOutputFormat { get; private set; }

        public static SpeechConfig FromSubscription(string subscriptionKey, string region)
        {
            return new SpeechConfig { SubscriptionKey = subscriptionKey, Region = region };
        }

        public static SpeechConfig FromEndpoint(Uri endpoint, string subscriptionKey)
        {
            return new SpeechConfig { Endpoint = endpoint, SubscriptionKey = subscriptionKey };
        }

        public void SetProperty(PropertyId id, string value)
        {
            Properties.SetProperty(id, value);
        }

        public void SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat format)
        {
            SynthesisOutputFormat = format;
        }

        /// <summary>The credential this configuration presents: a token wins over a subscription key.</summary>
        internal string Credential(string recognizerToken)
        {
            return !string.IsNullOrEmpty(recognizerToken) ? recognizerToken : !string.IsNullOrEmpty(AuthorizationToken) ? AuthorizationToken : SubscriptionKey;
        }
    }

    public class AutoDetectSourceLanguageConfig
    {
        internal string[] Languages;

        public static AutoDetectSourceLanguageConfig FromLanguages(string[] languages)
        {
            return new AutoDetectSourceLanguageConfig { Languages = languages };
        }
    }
}

namespace Microsoft.CognitiveServices.Speech.Translation
{
    public class SpeechTranslationConfig : SpeechConfig
    {
        internal readonly List<string> TargetLanguages = new List<string>();

        public static new SpeechTranslationConfig FromSubscription(string subscriptionKey, string region)
        {
            return new SpeechTranslationConfig { SubscriptionKey = subscriptionKey, Region = region };
        }

        public static SpeechTranslationConfig FromEndpoint(Uri endpoint)
        {
            return new SpeechTranslationConfig { Endpoint = endpoint };
        }

        public static new SpeechTranslationConfig FromEndpoint(Uri endpoint, string subscriptionKey)
        {
            return new SpeechTranslationConfig { Endpoint = endpoint, SubscriptionKey = subscriptionKey };
        }

        public void AddTargetLanguage(string language)
        {
            TargetLanguages.Add(language);
        }
    }
}

// Named by the engine's using directives; nothing of them is called.
namespace Microsoft.CognitiveServices.Speech.PronunciationAssessment
{
    internal static class NamespaceHolder
    {
    }
}

namespace Microsoft.CognitiveServices.Speech.Transcription
{
    internal static class NamespaceHolder
    {
    }
}
