/*
 * Three ordering modes, stored as 0, 1 and 2, marked Serializable.
 */
using System;
[Serializable]
public enum Order
{
  ordered,
  shuffle,
  random
}
