/*
 * Adapts a buff to the tooltip interface, using its name as the header and its description as the
 * body. Buff must be set before either is read.
 */
using ServerData.Buffs;
using UI.ToolTips;

namespace UI.Buffs
{
    public class BuffToolTip : IToolTip
    {
        public IBuff Buff { get; set; }

        public string Header => Buff.Name;


        public string Body => Buff.Description;


        public BuffToolTip()
        {
            
        }

        public BuffToolTip(IBuff buff)
        {
            Buff = buff;
        }
    }
}
