// Stand-in for the Java interop types of Xamarin.Android (Java.Lang): plain objects that carry a .NET value or type.
using System;

namespace Java.Lang
{
	public class Object
	{
		public object m_Value;

		public static implicit operator Object(string s) { return s == null ? null : new Object { m_Value = s }; }
		public static implicit operator Object(long l) { return new Object { m_Value = l }; }

		public override string ToString() { return m_Value?.ToString() ?? base.ToString(); }
	}

	public class Class : Object
	{
		public Type m_Type;

		public static Class FromType(Type type) { return new Class { m_Type = type, m_Value = type.FullName }; }
	}
}
