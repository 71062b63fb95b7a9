/*
 * Engine created for the OPENAI_WHISPER provider; each override is empty, so calls through a
 * recognizer return without work or events.
 */
namespace BRARIBEX.Speech
{
	class OpenAIWhisperEngine : SpeechEngine
	{
		public override void init(SpeechConfiguration speechConfiguration)
		{
		}

		public override void deInit()
		{
		}

		public override void start()
		{
		}

		public override void stop()
		{
		}

		public override void makeSpeechAsync(string text)
		{

		}

		public override void startOneshot()
		{
		}

		public override void refreshToken(SpeechConfiguration speechConfiguration)
		{
		}
	}
}
