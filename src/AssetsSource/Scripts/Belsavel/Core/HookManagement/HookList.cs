/*
 * Combines the values that several hooks propose for one property of a target. HookList stores
 * hooks in AddHook order and leaves the combining rule to Apply. NullHookList ignores its hooks
 * and returns the base value, and NullHook proposes the base value unchanged. SummatedHookList
 * adds each hook's change relative to the base onto the base, with int and float subclasses
 * supplying the arithmetic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Core
{
	public abstract class HookList<TObject, TProperty>
	{
		protected List<IHook<TObject, TProperty>> _hooks = new List<IHook<TObject, TProperty>>();

		public void AddHook(IHook<TObject, TProperty> hook ) {
			_hooks.Add(hook);
		}

		public abstract TProperty Apply(TObject target, TProperty baseValue);
	}

	public class NullHook<TObject, TProperty> : IHook<TObject, TProperty>
	{
		public TProperty GetValue(TObject target, TProperty baseValue )
		{
			return baseValue;
		}
	}

	public class NullHookList<TObject, TProperty> : HookList<TObject, TProperty>
	{
		public override TProperty Apply(TObject target, TProperty baseValue)
		{
			return baseValue; 
		}
	}

	public abstract class SummatedHookList<TObject, TProperty> : HookList<TObject, TProperty>
	{
		/// <summary>
		/// Each hook sees the original base, not the previous hook's result. For example, base 10
		/// with hooks returning 12 and 7 gives changes +2 and -3, a total of -1, and a result of 9.
		/// With no hooks the result is the base, since the total starts at default, which is zero
		/// for int and float.
		/// </summary>
		public override TProperty Apply(TObject target, TProperty baseValue)
		{
			TProperty total = default(TProperty) ;
			for (int i = 0; i < _hooks.Count; i++)
			{
				TProperty newValue = _hooks[i].GetValue(target, baseValue);
				TProperty diff = Substract(newValue, baseValue);
				total = Sum(total, diff);
			}
			return Sum(baseValue, total); 
		}

		protected abstract TProperty Sum(TProperty a, TProperty b );
		protected abstract TProperty Substract(TProperty a, TProperty b); 
	}

	public class SummatedIntHookList<TObject> : SummatedHookList<TObject, int>
	{
		protected override int Sum(int a, int b)
		{
			return a + b; 
		}

		protected override int Substract(int a, int b)
		{
			return a - b; 
		}
	}

	public class SummatedFloatHookList<TObject> : SummatedHookList<TObject, float>
	{
		protected override float Sum(float a, float b)
		{
			return a + b; 
		}
		protected override float Substract(float a, float b)
		{
			return (float)(a - b);
		}
	}


}
