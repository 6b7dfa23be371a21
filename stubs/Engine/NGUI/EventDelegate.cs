// Stand-in for NGUI's EventDelegate (NGUI UI library, not available outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCall;

	public EventDelegate(Callback call)
	{
		mCall = call;
	}

	public MonoBehaviour target { get { return mCall != null ? mCall.Target as MonoBehaviour : null; } }
	public string methodName { get { return mCall != null ? mCall.Method.Name : null; } }

	public bool Execute()
	{
		if (mCall == null) return false;
		mCall();
		return true;
	}

	/// <summary>
	/// This stub has no one-shot entries, so none are removed as NGUI's version does.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null) list[i].Execute();
		}
	}
}
