using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;
using System.Reflection;

namespace FenreTix.Classes.Codes
{
  /// <summary>
  /// A particolar code which is composed by:
  /// - a prefix: equals to the static property Prefix
  /// - a concatenation char: '_'
  /// - a number which represent the ticks of a token dime time: <see cref="DateTimeToken"/>.
  /// Using it, it should be possible to write new codes such as OrderCode, RighCode, SessionCode and so on.
  /// <para/>Note: it's completely time independent. It doesn't considerate local time and timezones, summer save time and so on...
  /// </summary>
  [Serializable()]
  [ComVisible(true)]
  public abstract class MITEBEX_PrefixedTimeCode : MITEBEX_StringCode, MITEBEX_IPrefixedTimeCode
  {
    /// <summary>
    /// Splits prefix from ticks, so a prefix that contains this char can never be parsed back.
    /// </summary>
    public const char CONCATENATION_CHAR = '_';
    /// <summary>
    /// Nineteen digits is enough to hold the ticks of any DateTime, for example
    /// "0630822816000000000".
    /// </summary>
    public const byte DATE_TIME_TICKS_LENGTH = 19;

    private const string _codeValueTagName = "codeValue";

    #region prefixed time code properties
    public abstract string Prefix { get; }
    private DateTime _dateTimeToken;
    public DateTime DateTimeToken
    {
      get
      {
        return _dateTimeToken;
      }
      set
      {
        _dateTimeToken = value;
        // Rebuilds the cached string at once so Value never lags behind the token.
        EnsureAndGetValue(true);
      }
    }

    public string DateTimeTokenString
    {
      get
      {
        // Ticks are zero-padded to a fixed width, so codes with the same prefix sort by time under
        // plain string comparison.
        return _dateTimeToken.Ticks.ToString().PadLeft(DATE_TIME_TICKS_LENGTH, '0');
      }
    }
    #endregion

    #region constructors
    /// <summary>
    /// Goes through the Value setter, so the other code's prefix must match this type's prefix or
    /// the setter throws.
    /// </summary>
    protected MITEBEX_PrefixedTimeCode(MITEBEX_ICode c)
    {
        //do an assignment that copies the prefix and the time token
        Value = c.Value;
    }

    protected MITEBEX_PrefixedTimeCode()
      : base()
    {
        //assign current time token
        _dateTimeToken = MITEBEX_Utils.GetNewUniqueDateTime();

        //set lazy access to null
        _lazyValue = null;
    }

    protected MITEBEX_PrefixedTimeCode(string val)
      : base()
    {
      Value = val;
    }

    protected MITEBEX_PrefixedTimeCode(DateTime val)
      : base()
    {
      DateTimeToken = val;
    }

    protected MITEBEX_PrefixedTimeCode(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
    #endregion

    public MITEBEX_IBackupCode GetBackupCodeForToken(string token)
    {
      return new MITEBEX_BackupCode(this, token);
    }

    protected override string EnsureAndGetValue(bool forceRegeneration)
    {
        if (_lazyValue == null || forceRegeneration)
        {
            _lazyValue = GetValueFromInternalState();
        }

        return _lazyValue;
    }

    protected virtual string GetValueFromInternalState()
    {
        return GetValueFromComponents(DateTimeTokenString);
    }

    public virtual string GetValueFromComponents(string dateTimeTokenString)
    {
        return Prefix + CONCATENATION_CHAR + dateTimeTokenString;
    }

    protected override void SetValue(string value)
    {
      if (value == null)
        throw new MITEBEX_ArgumentNullException(1211, "value", "Cannot set the value of " + GetType() + ", because the given code is null");

      string[] chunks = CheckAndGetTokens(value);

      // CheckAndGetTokens has already ensured exactly two chunks and a positive number of the
      // fixed length.
      _dateTimeToken = new DateTime(long.Parse(chunks[1]));
      EnsureAndGetValue(true);
    }

    private string[] CheckAndGetTokens(string value)
    {
      string[] chunks = value.Split(CONCATENATION_CHAR);
      // Exactly one separator is allowed; "P_1_2" is rejected.
      if (chunks == null || chunks.Length != 2)
        throw new MITEBEX_ArgumentException(1212, "Cannot set the value of " + GetType() + ", because the given code (" + value + ") has not valid tokens", "value");

      if (chunks[0] != Prefix)
      {
        throw new MITEBEX_ArgumentException(1213, "Cannot set the value of " + GetType() + ", because the given code (" + value + ") has an invalid prefix. The prefix must be '" + Prefix + "'", "value");
      }

      if (!MITEBEX_Utils.IsPositiveLong(chunks[1]))
        throw new MITEBEX_ArgumentException(1214, "Cannot set the value of " + GetType() + ", because the given code (" + value + ") has a non-positive long number after the prefix", "value");

      // Enforces the padded width, so "P_5" is rejected even though 5 is a valid tick count.
      if (chunks[1].Length != DATE_TIME_TICKS_LENGTH)
        throw new MITEBEX_ArgumentException(1216, "Cannot set the value of " + GetType() + ", because the given code (" + value + ") has a date/time token with length (" + chunks[1].Length + ") different from the expected (" + DATE_TIME_TICKS_LENGTH + ")", "value");

      return chunks;
    }

    /// <summary>
    /// Allows to decode the value (string) and to get the DateTimeToken number expressed by a value string.
    /// </summary>
    /// <param name="value">The value to extract the corresponding DateTimeToken string</param>
    /// <param name="defaultValue">If an error occur or if the given value can't be mapped to a valid DateTimeToken, it returns this value</param>
    /// <returns>The corresponding DateTimeToken string (long) numeric without the prefix. It returns defaultValue on errors</returns>
    public static string GetDateToken(string value, string defaultValue) {
        if (value == null) {
            return defaultValue;
        }

        string[] chunks = value.Split(CONCATENATION_CHAR);
        // Unlike the setter, this check is loose: extra chunks are ignored and the token is
        // neither checked nor parsed.
        if (chunks == null || chunks.Length < 2) {
            return defaultValue;
        }

        return chunks[1];
  }

    public static DateTime? GetDate(string value, DateTime? defaultValue)
    {
        string token = GetDateToken(value, null);
        if (token == null)
        {
            return defaultValue;
        }

        long dateTicks;
        // Ticks outside the DateTime range would make the constructor throw; they map to defaultValue.
        if (!long.TryParse(token, out dateTicks) || dateTicks < DateTime.MinValue.Ticks || dateTicks > DateTime.MaxValue.Ticks)
        {
            return defaultValue;
        }

        return new DateTime(dateTicks);
    }

    /// <summary>
    /// Checks a value by building a new instance of the runtime type; it needs a public (string)
    /// constructor on that type.
    /// </summary>
    public virtual bool IsValueValid(string val)
    {
        try
        {
            Type t = GetType();
            ConstructorInfo ctor = t.GetConstructor(new Type[] { typeof(string) });
            ctor.Invoke(new object[] { val });
            return true;
        }
        catch
        {
            // Any failure counts as invalid, including a missing constructor.
            return false;
        }
    }

    /// <summary>
    /// Needs a public (DateTime) constructor on the runtime type.
    /// </summary>
    public virtual object Clone()
    {
        Type t = GetType();
        ConstructorInfo ctor = t.GetConstructor(new Type[] { typeof(DateTime) });
        return ctor.Invoke(new object[] { _dateTimeToken });
    }

    public static bool operator !=(MITEBEX_PrefixedTimeCode l1, MITEBEX_PrefixedTimeCode l2)
    {
      return !(l1 == l2);
    }

    public static bool operator ==(MITEBEX_PrefixedTimeCode l1, MITEBEX_PrefixedTimeCode l2)
    {
      if (object.ReferenceEquals(l1, l2))
        return true;

      if (object.ReferenceEquals(l1, null) || object.ReferenceEquals(l2, null))
        return false;

      // Equality compares the full string value, so the prefix counts as well as the time.
      return l1.Value == l2.Value;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      MITEBEX_PrefixedTimeCode other = obj as MITEBEX_PrefixedTimeCode;
      if (other != null)
      {
        return Value == other.Value;
      }

      return false;
    }

    /// <summary>
    /// It's based only on time token comparison
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public int CompareTo(object obj)
    {
      if (obj == null)
        return 1;

      if (!(obj is MITEBEX_PrefixedTimeCode))
        throw new MITEBEX_ArgumentException(1277, "Cannot compare '" + obj + "' with '" + this + "'");

      MITEBEX_PrefixedTimeCode other = (MITEBEX_PrefixedTimeCode)obj;
      // Prefixes are ignored here, so codes of different types with the same token compare as
      // equal.
      return DateTime.Compare(this.DateTimeToken, other.DateTimeToken);
    }

    /// <summary>
    /// Tests whether this instance precedes, follows, or appears in the same position in
    /// the sort order as the specified System.String.
    /// </summary>
    /// <param name="value"></param>
    /// <returns>
    /// A signed number indicating the lexical relationship between the two comparands.
    /// Value - Condition Less than zero - This instance precedes value. Zero - This instance
    /// is in the same position in the sort order as value. Greater than zero - This instance
    /// follows value -or- value is null.
    /// </returns>
    public int CompareTo(MITEBEX_ICode other)
    {
      if (other == null)
      {
        return 1;
      }

      // Compares the string values, so the prefix decides the order before the time token.
      return string.Compare(this.Value, other.Value);
    }
  }
}
