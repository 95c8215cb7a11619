/*
 * Event argument types carry a byte snapshot for an MD5 change. The changing form holds only the
 * new data, and the changed form also holds a hash string as FingerPrint. Every constructor copies
 * its input into a fresh array, so NewData never shares the caller's buffer.
 */
using System;

namespace Evtalix.Framework.Security
{
  public class MD5ChangingEventArgs : EventArgs
  {
    public readonly byte[] NewData;

    public MD5ChangingEventArgs(byte[] data)
    {
      // The copy is element by element, so the caller can change its array after raising the event
      // without changing NewData.
      var newData = new byte[data.Length];
      for (int i = 0; i < data.Length; i++)
      {
        newData[i] = data[i];
      }
      NewData = newData;
    }

    public MD5ChangingEventArgs(string data)
    {
      // Each char is cut to its low byte rather than encoded, so 'A' (0x41) and U+0141 both become
      // 0x41, and the length equals the char count.
      var newData = new byte[data.Length];
      for (int i = 0; i < data.Length; i++)
      {
        newData[i] = (byte)data[i];
      }
      NewData = newData;
    }

  }

  public class MD5ChangedEventArgs : EventArgs
  {
    public readonly byte[] NewData;
    public readonly string FingerPrint;

    public MD5ChangedEventArgs(byte[] data, string HashedValue)
    {
      var newData = new byte[data.Length];
      for (int i = 0; i < data.Length; i++)
      {
        newData[i] = data[i];
      }
      NewData = newData;
      // HashedValue is stored as given; no hashing happens here.
      FingerPrint = HashedValue;
    }

    public MD5ChangedEventArgs(string data, string HashedValue)
    {
      var newData = new byte[data.Length];
      for (int i = 0; i < data.Length; i++)
      {
        newData[i] = (byte)data[i];
      }
      NewData = newData;
      FingerPrint = HashedValue;
    }

  }

}
