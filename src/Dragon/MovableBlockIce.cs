/*
 * Ice movable block, which keeps sliding past nodes unless Decreased.
 */
namespace Sellaren.Dragon
{
	public sealed class MovableBlockIce : MovableBlock
    {
        public override ElementalType Element
        {
            get { return ElementalType.Ice; }
        }
    }
}
