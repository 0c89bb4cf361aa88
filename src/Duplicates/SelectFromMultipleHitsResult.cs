/*
 * The four possible results; none is zero, the default value.
 */
namespace GaltaZo.Duplicates
{
	public enum SelectFromMultipleHitsResult
	{
		none,
		useSelected,
		createNew,
		cancel
	}
}
