/*
 * Names the "ResourceEmitterView" child that the view-holder base loads from the Core resources
 * and binds.
 */
namespace Fx
{
	public class ResourceEmitterViewHolder : AbstractViewHolder<ResourceEmitterViewHolder> 
	{
		protected override string ViewName
		{
			get { return "ResourceEmitterView"; }
		}
	}
}
