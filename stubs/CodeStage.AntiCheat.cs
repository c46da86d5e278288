// Stands in for the anti-cheat kit (CodeStage.AntiCheat): the Obscured types are plain value wrappers here, ObscuredPrefs holds nothing.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IFormattable
    {
        /// <summary>
        /// The value is kept as a plain int in this stub, unlike the Anti-Cheat Toolkit, whose
        /// ObscuredInt holds it encrypted in memory; the other Obscured types here do the same with
        /// their own type.
        /// </summary>
        [SerializeField] private int value;
        public ObscuredInt(int value) { this.value = value; }
        public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
        public static implicit operator int(ObscuredInt v) => v.value;
        public static ObscuredInt operator ++(ObscuredInt v) => v.value + 1;
        public static ObscuredInt operator --(ObscuredInt v) => v.value - 1;
        public override bool Equals(object obj) => obj is ObscuredInt o && o.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
        public string ToString(string format) => value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredFloat : IFormattable
    {
        [SerializeField] private float value;
        public ObscuredFloat(float value) { this.value = value; }
        public static implicit operator ObscuredFloat(float v) => new ObscuredFloat(v);
        public static implicit operator float(ObscuredFloat v) => v.value;
        public static ObscuredFloat operator ++(ObscuredFloat v) => v.value + 1f;
        public static ObscuredFloat operator --(ObscuredFloat v) => v.value - 1f;
        public override bool Equals(object obj) => obj is ObscuredFloat o && o.value.Equals(value);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
        public string ToString(string format) => value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredLong
    {
        [SerializeField] private long value;
        public ObscuredLong(long value) { this.value = value; }
        public static implicit operator ObscuredLong(long v) => new ObscuredLong(v);
        public static implicit operator long(ObscuredLong v) => v.value;
        public static ObscuredLong operator ++(ObscuredLong v) => v.value + 1;
        public static ObscuredLong operator --(ObscuredLong v) => v.value - 1;
        public override bool Equals(object obj) => obj is ObscuredLong o && o.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public struct ObscuredBool
    {
        [SerializeField] private bool value;
        public ObscuredBool(bool value) { this.value = value; }
        public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
        public static implicit operator bool(ObscuredBool v) => v.value;
        public override bool Equals(object obj) => obj is ObscuredBool o && o.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public struct ObscuredString
    {
        [SerializeField] private string value;
        public ObscuredString(string value) { this.value = value; }
        public static implicit operator ObscuredString(string v) => new ObscuredString(v);
        public static implicit operator string(ObscuredString v) => v.value;
        public override bool Equals(object obj) => obj is ObscuredString o && o.value == value;
        public override int GetHashCode() => value == null ? 0 : value.GetHashCode();
        public override string ToString() => value;
    }

    [Serializable]
    public struct ObscuredVector2
    {
        [SerializeField] private Vector2 value;
        public ObscuredVector2(Vector2 value) { this.value = value; }
        public float x => value.x;
        public float y => value.y;
        public static implicit operator ObscuredVector2(Vector2 v) => new ObscuredVector2(v);
        public static implicit operator Vector2(ObscuredVector2 v) => v.value;
        public override bool Equals(object obj) => obj is ObscuredVector2 o && o.value.Equals(value);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public struct ObscuredVector3
    {
        [SerializeField] private Vector3 value;
        public ObscuredVector3(Vector3 value) { this.value = value; }
        public static implicit operator ObscuredVector3(Vector3 v) => new ObscuredVector3(v);
        public static implicit operator Vector3(ObscuredVector3 v) => v.value;
        public static Vector3 operator *(ObscuredVector3 v, float f) => v.value * f;
        public override bool Equals(object obj) => obj is ObscuredVector3 o && o.value.Equals(value);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    /// <summary>Player prefs store: the game only clears it (its save is a file of its own), so it holds nothing here.</summary>
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Does nothing in this stub, unlike the toolkit's DeleteAll, which removes the prefs it
        /// has saved.
        /// </summary>
        public static void DeleteAll() { }
    }
}

namespace CodeStage.AntiCheat.Storage
{
    internal static class Placeholder { }
}

namespace CodeStage.AntiCheat.Detectors
{
    internal static class Placeholder { }
}
