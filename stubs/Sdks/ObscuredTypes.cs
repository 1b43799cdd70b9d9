// Stand-in for the CodeStage Anti-Cheat Toolkit's obscured types: plain value wrappers with the
// conversions the game uses, and ObscuredPrefs storing through PlayerPrefs.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Keeps the int unencrypted, with no random key and no cheat detection, whereas the toolkit
    /// holds the value encrypted in memory and can flag tampering.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
    {
        private int _value;

        private ObscuredInt(int value) { _value = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value._value; }
        public static ObscuredInt operator ++(ObscuredInt input) { return new ObscuredInt(input._value + 1); }
        public static ObscuredInt operator --(ObscuredInt input) { return new ObscuredInt(input._value - 1); }

        public int GetDecrypted() { return _value; }

        public bool Equals(ObscuredInt other) { return _value == other._value; }
        public int CompareTo(ObscuredInt other) { return _value.CompareTo(other._value); }
        public override bool Equals(object obj) { return obj is ObscuredInt other && Equals(other); }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public override string ToString() { return _value.ToString(); }
    }

    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string _value;

        private ObscuredString(string value) { _value = value; }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value == null ? null : value._value; }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a._value == b._value);
        }

        public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }

        public bool Equals(ObscuredString other) { return this == other; }
        public override bool Equals(object obj) { return obj is ObscuredString other && Equals(other); }
        public override int GetHashCode() { return _value == null ? 0 : _value.GetHashCode(); }
        public override string ToString() { return _value; }
    }

    public static class ObscuredPrefs
    {
        /// <summary>
        /// The key and value reach PlayerPrefs unchanged, whereas the toolkit's ObscuredPrefs
        /// encrypts both before saving.
        /// </summary>
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }

        public static string GetString(string key) { return PlayerPrefs.GetString(key); }
    }
}
