/*
 * Base that every provider engine extends: recognizers call the abstract lifecycle methods,
 * engines report results through mEventHandler, and the virtual stream and token hooks do nothing
 * unless an engine overrides them.
 */
namespace BRARIBEX.Speech
{
    public abstract class SpeechEngine
    {

        public IEventHandler mEventHandler;

        public abstract void init(SpeechConfiguration speechConfiguration);

        public abstract void deInit();

        public abstract void start();
        
        public abstract void startOneshot();

        public abstract void stop();

        public abstract void makeSpeechAsync(string text);

        /// <summary>
        /// Internal, so only code in this assembly, such as SuperRecognizer.SetEventListener, can
        /// attach the handler.
        /// </summary>
        internal void setEventHandler(IEventHandler handler)
        {
            mEventHandler = handler;
        }

        public virtual void initAudioStream(SpeechConfiguration speechConfiguration) { }
        public virtual void writeStreamBuffer(byte[] data) { }
        public virtual void closeStreamBuffer() { }
        public virtual void refreshToken(SpeechConfiguration speechConfiguration) { }
    }
}
