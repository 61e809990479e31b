// Stand-in for Unity's UnityEngine.Handheld: the full-screen movie is the video stand-in (it is logged and recorded as
// played, and returns at once as if the movie had run to its end); Vibrate and the activity indicator are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }
	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		static readonly List<string> s_PlayedMovies = new List<string>();

		public static IList<string> PlayedMovies { get { return s_PlayedMovies.AsReadOnly(); } }
		public static int VibrateCount { get; private set; }
		public static bool ActivityIndicatorShown { get; private set; }
		static int s_IndicatorStyle = (int)AndroidActivityIndicatorStyle.DontShow;

		public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit); }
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
			ActivityIndicatorShown = false;
			s_IndicatorStyle = (int)AndroidActivityIndicatorStyle.DontShow;
		}
	}
}
