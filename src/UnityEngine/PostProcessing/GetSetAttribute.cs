/*
 * Property attribute that carries a name string and a mutable dirty flag.
 */
namespace UnityEngine.PostProcessing {

	public sealed class GetSetAttribute : PropertyAttribute {

		public readonly string name;
		public bool dirty;

		public GetSetAttribute(string name)
		{
			this.name = name;
		}
	}

}
