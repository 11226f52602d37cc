/*
 * Fixed-size ring buffer: Enqueue writes at a wrapping index and overwrites the oldest slot once
 * the buffer is full.
 */
using System;
using UnityEngine;

public class FixedSizeQueue<T>
{
	private int index;
	private T[] array;
	private int length;

	public FixedSizeQueue(int givenLength)
	{
		this.length = givenLength;
		this.array = new T[givenLength];
		this.index = 0;
	}

	public int Length
	{
		get
		{
			return this.length;
		}
	}

	public void Enqueue(T obj)
	{
		this.array[this.index] = obj;
		this.index++;
		if (this.index >= this.length)
		{
			this.index -= this.length;
		}
	}

	public T GetAtIndex(int givenIndex)
	{
		// The index is a raw slot, not a position in insertion order: with length 3, after a, b,
		// c, d the array is [d, b, c] and GetAtIndex(4) returns b.
		return this.array[givenIndex % this.length];
	}

	public T[] GetArray()
	{
		return this.array;
	}

	public void Clear()
	{
		Array.Clear(this.array, 0, this.length);
	}
}
