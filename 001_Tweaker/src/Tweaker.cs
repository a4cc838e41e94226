/*
 * Lets static float and bool fields and properties marked with TweakFloat or TweakBool be adjusted
 * at runtime. TweakMan.Initialize scans the calling assembly and any named assemblies by
 * reflection. It wraps each marked static member in a Tweakable subclass, records the member's
 * current value as the default, and sorts the list by name. Increment and Decrement change the
 * wrapper's stored value and then write it back to the static member through its MemberInfo.
 * Changes made to the member elsewhere are never read back, so GetValue reports the wrapper's
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Core;
namespace Tweaker
{	
	/// <summary>
	/// Base for one adjustable static member, holding its display name and the reflected member
	/// that writes go to. CompareTo orders by Name and is what List.Sort in Initialize relies on;
	/// passing a non-Tweakable throws InvalidCastException.
	/// </summary>
	public abstract class Tweakable : IComparable
	{
		public string Name
		{
			get { return name; }
			private set { name = value; }
		}
		
		private string name;
		
		/// <summary>
		/// Subclasses write to this member with a null target, so it must be static.
		/// </summary>
		protected MemberInfo memberInfo;
		
		public abstract void Increment();
		public abstract void Decrement();
		
		public abstract object GetValue();			// using 'object' rather than generics since there'll be different types of tweakables.
		public abstract object GetDefaultValue();	// using 'object' rather than generics since there'll be different types of tweakables.
		public abstract object GetMinValue();		// using 'object' rather than generics since there'll be different types of tweakables.
		public abstract object GetMaxValue();		// using 'object' rather than generics since there'll be different types of tweakables.
		
		public Tweakable(string name, MemberInfo memberInfo)
		{
			Name = name;
			this.memberInfo = memberInfo;
		}
		
		public int CompareTo(object obj)
		{
			return Name.CompareTo(((Tweakable)obj).Name);
		}
	}
	
	/// <summary>
	/// Step size is one thousandth of the range. Example: with min 0 and max 10, each step is 0.01,
	/// and Increment from 9.995 gives 10.005, which is clamped to 10. If min equals max the step is
	/// 0.
	/// </summary>
	class TweakableFloat : Tweakable
	{
		public float Value
		{
			get { return value; }
			protected set { this.value = value; }
		}
		public float DefaultValue
		{
			get { return defaultValue; }
			protected set { defaultValue = value; }
		}
		public float MinValue
		{
			get { return minValue; }
			protected set { minValue = value; }
		}
		public float MaxValue
		{
			get { return maxValue; }
			protected set { maxValue = value; }
		}
		
		protected float value;
		protected float defaultValue;
		protected float minValue;
		protected float maxValue;
		
		private float incrementAmount;
		
		public TweakableFloat(string name, MemberInfo memberInfo, float value, float minValue, float maxValue)
		: base(name, memberInfo)
		{
			Value = value;
			DefaultValue = value;
			MinValue = minValue;
			MaxValue = maxValue;
			incrementAmount = (maxValue - minValue) / 1000.0f;
		}
		
		public override object GetValue()
		{
			return value;
		}
		
		public override object GetDefaultValue()
		{
			return defaultValue;
		}
		
		public override object GetMinValue()
		{
			return minValue;
		}
		
		public override object GetMaxValue()
		{
			return maxValue;
		}
		
		public override void Increment()
		{
			value += incrementAmount;
			// The constructor does not clamp the initial value, so a value starting outside the
			// range is pulled into it on the first step.
			value = MathHelper.Clamp(value, minValue, maxValue);
			
			UpdateValue();
		}
		
		public override void Decrement()
		{
			value -= incrementAmount;
			value = MathHelper.Clamp(value, minValue, maxValue);
			
			UpdateValue();
		}
		
		/// <summary>
		/// Writes the stored value to the static member; member types other than field or property
		/// are ignored.
		/// </summary>
		protected void UpdateValue()
		{
			switch (memberInfo.MemberType)
			{
				case MemberTypes.Field:	(memberInfo as FieldInfo).SetValue(null, value); break;
				case MemberTypes.Property: (memberInfo as PropertyInfo).SetValue(null, value, null); break;
			}
		}
	}
	
	public class TweakMan : Singleton<TweakMan>
	{
		public List<Tweakable> Tweakables
		{
			get { return tweakables; }
			private set { tweakables = value; }
		}
		
		private List<Tweakable> tweakables = new List<Tweakable>();
		
		private Game game;
		
		/// <summary>
		/// GetCallingAssembly yields the assembly of the method that calls Initialize, which fills
		/// slot 0; named assemblies fill slots 1 onward. Assembly.Load throws if a name cannot be
		/// resolved. The list is never cleared, so a second call adds every tweakable again.
		/// </summary>
		public void Initialize(Game game, List<string> additionalAssemblyNames)
		{
			this.game = game;
			
			const int assemblyNamesOffset = 1;
			
			var assemblies = new Assembly[assemblyNamesOffset + additionalAssemblyNames.Count];
				assemblies[0] = Assembly.GetCallingAssembly();
			
			{
				int i = assemblyNamesOffset;
				foreach (string assemblyName in additionalAssemblyNames)
				{
					assemblies[i] = Assembly.Load(assemblyName);
					i++;
				}
			}
			
			foreach (Assembly assembly in assemblies)
			{
				Type[] types = assembly.GetTypes();
				foreach (Type type in types) { AddTweakablesFromType(type); }
			}
			
			// Sorting by name makes Debug_ListAll print in alphabetical order.
			Tweakables.Sort();
		}
		
		/// <summary>
		/// Only static members, public or not, declared on the type itself are scanned. Names take
		/// the form of the full type name, a dot and the member name. The casts unbox the current
		/// value, so a member marked TweakFloat must be exactly float, or an uncaught
		/// InvalidCastException follows. A NotSupportedException ends the field loop for this type,
		/// but the property loop still runs.
		/// </summary>
		private void AddTweakablesFromType(Type type)
		{
			BindingFlags bindingFlags =
				BindingFlags.Public |
				BindingFlags.NonPublic |
				BindingFlags.Static;
			
			try
			{
				foreach (FieldInfo fieldInfo in type.GetFields(bindingFlags))
				{
					Object[] attributes;
					
					attributes = fieldInfo.GetCustomAttributes(typeof(TweakFloat), false);
					foreach (Attribute a in attributes)
					{
						TweakFloat attribute = (TweakFloat)a;
						Tweakable tweakable = new TweakableFloat(fieldInfo.ReflectedType + "." + fieldInfo.Name, fieldInfo, (float)fieldInfo.GetValue(null), attribute.Min, attribute.Max);
						Tweakables.Add(tweakable);
					}
					
					attributes = fieldInfo.GetCustomAttributes(typeof(TweakBool), false);
					foreach (Attribute a in attributes)
					{
						Tweakable tweakable = new TweakableBool(fieldInfo.ReflectedType + "." + fieldInfo.Name, fieldInfo, (bool)fieldInfo.GetValue(null));
						Tweakables.Add(tweakable);
					}
				}
			}
			catch (NotSupportedException exception)
			{
				Console.Out.WriteLine(exception);
			}
			
			try
			{
				foreach (PropertyInfo propertyInfo in type.GetProperties(bindingFlags))
				{
					Object[] attributes;
					
					attributes = propertyInfo.GetCustomAttributes(typeof(TweakFloat), false);
					foreach (Attribute a in attributes)
					{
						TweakFloat attribute = (TweakFloat)a;
						Tweakable tweakable = new TweakableFloat(propertyInfo.ReflectedType + "." + propertyInfo.Name, propertyInfo, (float)propertyInfo.GetValue(null, null), attribute.Min, attribute.Max);
						Tweakables.Add(tweakable);
					}
					
					attributes = propertyInfo.GetCustomAttributes(typeof(TweakBool), false);
					foreach (Attribute a in attributes)
					{
						Tweakable tweakable = new TweakableBool(propertyInfo.ReflectedType + "." + propertyInfo.Name, propertyInfo, (bool)propertyInfo.GetValue(null, null));
						Tweakables.Add(tweakable);
					}
				}
			}
			catch (NotSupportedException exception)
			{
				Console.Out.WriteLine(exception);
			}
		}
		
		/// <summary>
		/// Acts only on tweakables held by this manager; Contains compares by reference because
		/// Equals is not overridden, and it searches the list linearly.
		/// </summary>
		public void Increment(Tweakable t)
		{
			if (Tweakables.Contains(t)) { t.Increment(); }
		}
		
		public void Decrement(Tweakable t)
		{
			if (Tweakables.Contains(t)) { t.Decrement(); }
		}
		
		public void Debug_ListAll()
		{
			foreach (Tweakable t in Tweakables)
			{
				// Prints one line per tweakable with its current, default, min and max values.
				Console.Out.WriteLine(t.Name + ": " + t.GetValue() + " [default: " + t.GetDefaultValue() + ", min: " + t.GetMinValue() + ", max: " + t.GetMaxValue() + "]");
			}
		}
	}
	
	/// <summary>
	/// Increment always sets true and Decrement always sets false, so repeated calls change nothing
	/// further. Min and max are fixed at false and true.
	/// </summary>
	class TweakableBool : Tweakable
	{
		public bool Value
		{
			get { return value; }
			protected set { this.value = value; }
		}
		public bool DefaultValue
		{
			get { return defaultValue; }
			protected set { defaultValue = value; }
		}
		
		protected bool value;
		protected bool defaultValue;
		
		public TweakableBool(string name, MemberInfo memberInfo, bool value)
		: base(name, memberInfo)
		{
			Value = value;
			DefaultValue = value;
		}
		
		public override object GetValue()
		{
			return value;
		}
		
		public override object GetDefaultValue()
		{
			return defaultValue;
		}
		
		public override object GetMinValue()
		{
			return false;
		}
		
		public override object GetMaxValue()
		{
			return true;
		}
		
		public override void Increment()
		{
			value = true;
			
			UpdateValue();
		}
		
		public override void Decrement()
		{
			value = false;
			
			UpdateValue();
		}
		
		/// <summary>
		/// Same write-back as in TweakableFloat, but it sends this class's bool value.
		/// </summary>
		protected void UpdateValue()
		{
			switch (memberInfo.MemberType)
			{
				case MemberTypes.Field:	(memberInfo as FieldInfo).SetValue(null, value); break;
				case MemberTypes.Property: (memberInfo as PropertyInfo).SetValue(null, value, null); break;
			}
		}
	}
	
	/// <summary>
	/// Allowed only on fields; Min and Max become the clamp bounds and set the step size of the
	/// TweakableFloat.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Field)]
	public class TweakFloat : Attribute
	{
		public float Min
		{
			get { return min; }
			private set { min = value; }
		}
		public float Max
		{
			get { return max; }
			private set { max = value; }
		}
		
		private float min;
		private float max;
		
		public TweakFloat(float min, float max) { Min = min; Max = max; }
	}
	
	/// <summary>
	/// Marker with no data, allowed on fields and properties.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Property)]
	public class TweakBool : Attribute
	{
		public TweakBool() {}
	}
}
