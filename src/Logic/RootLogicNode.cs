/*
 * Supplies the manager's default parent node; its initialize and destroy hooks do nothing.
 */
namespace Alrotec.XEngine.Logic
{
    public class RootLogicNode : LogicNode
    {
        protected override void OnInitialize()
        {
        }

        public override void OnDestroy()
        {
        }
    }
}
