// Stand-in helper shared by the SDK stand-ins (no vendor code): runs their answers on a later frame, as native SDKs answer asynchronously (answers pending when the runner object goes, as at a restart, go with it), and shows their full-screen ads, which pause the app while open.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

internal class SdkLater : MonoBehaviour
{
	static SdkLater s_Runner;
	readonly List<Action> m_Queue = new List<Action>();

	internal static void Run(Action action)
	{
		if (s_Runner == null)
		{
			GameObject go = new GameObject("SdkLater");
			DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<SdkLater>();
		}
		s_Runner.m_Queue.Add(action);
	}

	// A full-screen ad: on a later frame it opens (open runs) and the app pauses; on the frame after it closes (close runs) and the app resumes.
	internal static void Show(Action open, Action close)
	{
		Run(() =>
		{
			open?.Invoke();
			PlayerLoop.SendApplicationPause(true);
			Run(() =>
			{
				close?.Invoke();
				PlayerLoop.SendApplicationPause(false);
			});
		});
	}

	void Update()
	{
		Action[] now = m_Queue.ToArray();
		m_Queue.Clear();
		foreach (Action action in now)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
