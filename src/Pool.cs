/*
 * Stores objects in last-in, first-out order using nodes kept in one array, so Add and Get reuse
 * nodes rather than allocating each time. Each node is on either the free list or the used list;
 * Add moves the free head to the used head, and Get moves that node back.
 */
using System;
using UnityEngine;
using EvneDor.MiderelTrollRace;

public class Pool<T> where T : class
{
	const int DEFAULT_CAPACITY = 8;

	PoolNode<T>[] m_PoolStore;
	PoolNode<T> m_Free;
	PoolNode<T> m_Used;

	public int capacity
	{
		get { return m_PoolStore.Length; }
	}

	public Pool()
	{
		m_PoolStore = new PoolNode<T>[DEFAULT_CAPACITY];
		InitStore();
	}

	public Pool(int capacity)
	{
		m_PoolStore = new PoolNode<T>[capacity];
		InitStore();
	}

	/// <summary>
	/// Chains all nodes into the free list in array order and leaves the used list empty.
	/// </summary>
	void InitStore()
	{

		for (var i = 0; i < m_PoolStore.Length; ++i)
		{
			m_PoolStore[i] = new PoolNode<T>();
		}


		for (var i = 0; i < m_PoolStore.Length - 1; ++i)
		{
			m_PoolStore[i].m_Next = m_PoolStore[i + 1];
		}

		m_Free = m_PoolStore[0];
		m_Used = null;
	}

	public void Add(T v)
	{
		if (v == null)
		{
			return;
		}

		// An empty free list grows the array by 16; Array.Resize copies the node references, so
		// used nodes keep their links.
		if (m_Free == null)
		{
			// Free list is empty, grow the pool
			int oldLength = m_PoolStore.Length;

			Array.Resize(ref m_PoolStore, oldLength + 16);
			for (var i = oldLength; i < m_PoolStore.Length; ++i)
			{
				m_PoolStore[i] = new PoolNode<T>();
			}

			for (var i = oldLength; i < m_PoolStore.Length - 1; ++i)
			{
				m_PoolStore[i].m_Next = m_PoolStore[i + 1];
			}

			m_Free = m_PoolStore[oldLength];
		}

		// Move one node from free to used
		PoolNode<T> t = m_Free.m_Next;
		m_Free.m_Next = m_Used;	// Add node to head of used linked list
		m_Used = m_Free;
		m_Free = t;
		m_Used.m_Value = v;
	}

	public T Get()
	{
		if (m_Used == null)
		{
			return null;
		}

		var v = m_Used.m_Value;
		// Clears the slot so the node on the free list holds no reference to the returned object.
		m_Used.m_Value = null;

		// Move node from head of used to head of free
		PoolNode<T> t = m_Used.m_Next;
		m_Used.m_Next = m_Free;
		m_Free = m_Used;
		m_Used = t;

		return v;
	}

	class PoolNode<C> where C : class
	{
		public C m_Value;
		public PoolNode<C> m_Next;

		public PoolNode()
		{
			m_Value = null;
			m_Next = null;
		}
	}
}
