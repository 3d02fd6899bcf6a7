using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// A typed set of code parameters
	/// </summary>
	/// <typeparam name="TParam">Code parameter type</typeparam>
	public abstract class ParamSet<TParam> : IParamSet, IEnumerable<TParam> where TParam : Param
	{
		/// <summary>
		/// Computes a signature string for the set of parameters
		/// </summary>
		/// <param name="parameters">Parameters used to compute the signature</param>
		/// <returns>String representing the given parameters</returns>
		public static string ComputeSignature(IEnumerable<TParam> parameters)
		{
			var sigBuilder = new StringBuilder();
			foreach (var p in parameters)
				sigBuilder.Append(p.Signature);

			return StorageCharData.ComputeSignature(sigBuilder.ToString());
		}

		protected readonly HashSet<TParam> m_params = new HashSet<TParam>();
		public ConvertDirection Direction { get; }

		/// <summary>
		/// Initialize a new empty code param set
		/// </summary>
		/// <param name="direction">Parameter conversion direction</param>
		public ParamSet(ConvertDirection direction)
		{
			Direction = direction;
		}

		/// <summary>
		/// Initialize a new code param set wrapping the set of given parameters
		/// </summary>
		/// <param name="parameters">Parameters for the new parameter set</param>
		/// <param name="direction">Parameter conversion direction</param>
		public ParamSet(IEnumerable<TParam> parameters, ConvertDirection direction)
		{
			m_params = new HashSet<TParam>(parameters);
			Direction = direction;
		}

		IEnumerable<Param> IParamSet.Parameters
		{
			get { return Parameters; }
		}

		public IEnumerable<TParam> Parameters
		{
			get { return m_params.ToList(); }
		}

		public bool HasParams
		{
			get { return m_params.Any(); }
		}

		public int Count
		{
			get { return m_params.Count; }
		}

		public bool Contains(string name)
		{
			return m_params.Any(p => p.Name == name);
		}

		public bool Contains(TParam item)
		{
			return m_params.Any(p => p.Name == item.Name);
		}

		bool IParamSet.TryGet(string name, out Param param)
		{
			TParam concreteParam;
			if (TryGet(name, out concreteParam))
			{
				param = concreteParam;
				return true;
			}
			param = null;
			return false;
		}

		public bool TryGet(string name, out TParam param)
		{
			var p = m_params.FirstOrDefault(tp => tp.Name == name);
			if (p != null)
			{
				param = p;
				return true;
			}
			param = null;
			return false;
		}

		IEnumerable<Param> IParamSet.Except(IParamSet paramSet)
		{
			return Except(paramSet);
		}

		public IEnumerable<TParam> Except(IParamSet paramSet)
		{
			foreach (var param in m_params)
			{
				if (!paramSet.Contains(param.Name))
					yield return param;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<TParam> GetEnumerator()
		{
			return m_params.GetEnumerator();
		}

		/// <summary>
		/// When the params collection changes
		/// </summary>
		protected virtual void OnParamsChanged() { }

		#region Operator Overloads

		public static bool operator !=(ParamSet<TParam> left, ParamSet<TParam> right)
		{
			return !(left == right);
		}

		public static bool operator ==(ParamSet<TParam> left, ParamSet<TParam> right)
		{
			if (left is null)
				return right is null;
			return left.Equals(right);
		}

		public string Signature
		{
			get { return ComputeSignature(m_params); }
		}

		public bool Equals(ParamSet<TParam> other)
		{
			if (other is null)
				return false;
			return Parameters.SequenceEqual(other.Parameters);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ParamSet<TParam>);
		}

		public override int GetHashCode()
		{
			int hash = 17;
			foreach (var p in m_params)
				hash = unchecked(hash * 31 + (p?.GetHashCode() ?? 0));
			return hash;
		}

		#endregion
	}
}
