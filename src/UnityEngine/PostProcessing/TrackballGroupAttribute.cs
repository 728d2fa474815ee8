/*
 * Marker property attribute with no data, so its presence alone is the signal.
 */
namespace UnityEngine.PostProcessing {

	public sealed class TrackballGroupAttribute : PropertyAttribute {}
}
