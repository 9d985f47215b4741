using UnityEngine;

namespace Jallator.UIWidgets{
	public interface IValidation<T>{
		/// <summary>
		/// Given source object, this function returns whether or not to spawn that object in the content.
		/// </summary>
		/// <param name="item">The instance of T before instantiation.</param>
		bool Validate(T item);
	}
}
