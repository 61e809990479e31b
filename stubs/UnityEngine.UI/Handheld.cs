// Stand-in for Unity's UnityEngine.Handheld: the full-screen movie is the video stand-in (it is logged and recorded as
// played, and returns at once as if the movie had run to its end); Vibrate is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FullScreenMovieControlMode { Hidden = 3 }
	public enum FullScreenMovieScalingMode { AspectFit = 1 }

	public static class Handheld
	{
		static readonly List<string> s_PlayedMovies = new List<string>();

		public static IList<string> PlayedMovies { get { return s_PlayedMovies.AsReadOnly(); } }
		public static int VibrateCount { get; private set; }

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit); }

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie(" + path + ", " + controlMode + ")");
			s_PlayedMovies.Add(path);
			return true;
		}

		public static void Vibrate() { VibrateCount++; }


		internal static void ResetRecords()
		{
			s_PlayedMovies.Clear();
			VibrateCount = 0;
		}
	}
}
