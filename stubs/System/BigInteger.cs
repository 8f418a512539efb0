// Stand-in for the BigInteger class the game imported into System.Numerics (a reference type: the code
// writes `BigInteger x = null` and `new BigInteger("123")`). The arithmetic is done by .NET's
// System.Numerics.BigInteger struct, reached through the "bcl" alias (Directory.Build.props).
// The value is kept as a decimal digit string so BinaryFormatter can store classes that hold one.
extern alias bcl;
using System.Globalization;
using Big = bcl::System.Numerics.BigInteger;

namespace System.Numerics
{
    [Serializable]
    public class BigInteger
    {
        private readonly string digits;
        [NonSerialized] private Big value;
        [NonSerialized] private bool parsed;

        public BigInteger(string value) : this(Big.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture)) { }
        public BigInteger(int value) : this(new Big(value)) { }
        public BigInteger(long value) : this(new Big(value)) { }

        private BigInteger(Big value)
        {
            this.value = value;
            parsed = true;
            digits = value.ToString(CultureInfo.InvariantCulture);
        }

        private Big V
        {
            get
            {
                if (!parsed) { value = Big.Parse(digits, CultureInfo.InvariantCulture); parsed = true; }
                return value;
            }
        }

        public static BigInteger Parse(string value) { return new BigInteger(value); }

        public static implicit operator BigInteger(int value) { return new BigInteger(value); }
        public static implicit operator BigInteger(long value) { return new BigInteger(value); }

        public static BigInteger operator +(BigInteger a, BigInteger b) { return new BigInteger(a.V + b.V); }
        public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.V - b.V); }
        public static BigInteger operator *(BigInteger a, BigInteger b) { return new BigInteger(a.V * b.V); }
        // Truncates toward zero, as integer division does.
        public static BigInteger operator /(BigInteger a, BigInteger b) { return new BigInteger(a.V / b.V); }

        public static bool operator <(BigInteger a, BigInteger b) { return a.V < b.V; }
        public static bool operator >(BigInteger a, BigInteger b) { return a.V > b.V; }
        public static bool operator <=(BigInteger a, BigInteger b) { return a.V <= b.V; }
        public static bool operator >=(BigInteger a, BigInteger b) { return a.V >= b.V; }
        public static bool operator ==(BigInteger a, BigInteger b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return ReferenceEquals(a, b);
            return a.V == b.V;
        }
        public static bool operator !=(BigInteger a, BigInteger b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is BigInteger other && this == other; }
        public override int GetHashCode() { return V.GetHashCode(); }

        // Plain decimal digits with a leading '-' when negative (saved and re-parsed by the game).
        public override string ToString() { return digits; }
    }
}
