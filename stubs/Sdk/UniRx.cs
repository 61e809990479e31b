// Stand-in for UniRx: MainThreadDispatcher (the hidden DontDestroyOnLoad object that runs coroutines
// on the engine loop), ObservableWWW (requests through UnityEngine.WWW as a coroutine; results and
// errors reach the observer on the main thread), WWWErrorException and the Subscribe extensions.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public class MainThreadDispatcher : MonoBehaviour
	{
		private static MainThreadDispatcher instance;

		public static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}

		public static new Coroutine StartCoroutine(IEnumerator routine)
		{
			return ((MonoBehaviour)Instance).StartCoroutine(routine);
		}

		/// <summary>
		/// The action always waits for a coroutine step on a later frame; UniRx puts it in a queue
		/// that its dispatcher works through in Update.
		/// </summary>
		public static void Post(Action action)
		{
			StartCoroutine(After(null, action));
		}


		private static IEnumerator After(float? seconds, Action action)
		{
			yield return null;
			if (seconds.HasValue && seconds.Value > 0f) yield return new WaitForSeconds(seconds.Value);
			action();
		}
	}

	public class WWWErrorException : Exception
	{
		public string RawErrorMessage { get; private set; }
		public string Text { get; private set; }

		public WWWErrorException(WWW www, string text)
		{
			RawErrorMessage = www.error;
			Text = text;
		}

		public override string Message { get { return RawErrorMessage; } }

		public override string ToString()
		{
			string text = Text;
			if (string.IsNullOrEmpty(text)) return RawErrorMessage;
			return RawErrorMessage + " " + text;
		}
	}

	public static class ObservableWWW
	{
		public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, null, headers ?? new Dictionary<string, string>()), w => w.text, progress);
		}

		public static IObservable<byte[]> GetAndGetBytes(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, null, headers ?? new Dictionary<string, string>()), w => w.bytes, progress);
		}

		public static IObservable<string> Post(string url, byte[] postData, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, postData), w => w.text, progress);
		}

		public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, postData, headers ?? new Dictionary<string, string>()), w => w.text, progress);
		}

		public static IObservable<string> Post(string url, WWWForm content, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, content), w => w.text, progress);
		}

		public static IObservable<string> Post(string url, WWWForm content, Dictionary<string, string> headers, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, content.data, Merge(content.headers, headers)), w => w.text, progress);
		}

		private static Dictionary<string, string> Merge(Dictionary<string, string> a, Dictionary<string, string> b)
		{
			Dictionary<string, string> r = new Dictionary<string, string>();
			if (a != null) foreach (KeyValuePair<string, string> kv in a) r[kv.Key] = kv.Value;
			if (b != null) foreach (KeyValuePair<string, string> kv in b) r[kv.Key] = kv.Value;
			return r;
		}

		private static IObservable<T> Fetch<T>(Func<WWW> create, Func<WWW, T> result, IProgress<float> progress)
		{
			return new WWWObservable<T>(create, result, progress);
		}

		private class WWWObservable<T> : IObservable<T>
		{
			private readonly Func<WWW> create;
			private readonly Func<WWW, T> result;
			private readonly IProgress<float> progress;

			public WWWObservable(Func<WWW> create, Func<WWW, T> result, IProgress<float> progress)
			{
				this.create = create;
				this.result = result;
				this.progress = progress;
			}

			public IDisposable Subscribe(IObserver<T> observer)
			{
				Cancel cancel = new Cancel();
				MainThreadDispatcher.StartCoroutine(Run(observer, cancel));
				return cancel;
			}

			private IEnumerator Run(IObserver<T> observer, Cancel cancel)
			{
				using (WWW www = create())
				{
					while (!www.isDone && !cancel.IsDisposed)
					{
						if (progress != null) progress.Report(www.progress);
						yield return null;
					}
					if (cancel.IsDisposed) yield break;
					if (progress != null) progress.Report(www.progress);
					if (!string.IsNullOrEmpty(www.error))
					{
						observer.OnError(new WWWErrorException(www, www.text));
					}
					else
					{
						observer.OnNext(result(www));
						observer.OnCompleted();
					}
				}
			}
		}

		private class Cancel : IDisposable
		{
			public bool IsDisposed;
			public void Dispose() { IsDisposed = true; }
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
		{
			return source.Subscribe(new Observer<T>(onNext, onError, null));
		}

		private class Observer<T> : IObserver<T>
		{
			private readonly Action<T> onNext;
			private readonly Action<Exception> onError;
			private readonly Action onCompleted;

			public Observer(Action<T> onNext, Action<Exception> onError, Action onCompleted)
			{
				this.onNext = onNext;
				this.onError = onError;
				this.onCompleted = onCompleted;
			}

			public void OnNext(T value) { if (onNext != null) onNext(value); }

			public void OnError(Exception error)
			{
				if (onError == null) throw error;
				onError(error);
			}

			public void OnCompleted() { if (onCompleted != null) onCompleted(); }
		}
	}
}
