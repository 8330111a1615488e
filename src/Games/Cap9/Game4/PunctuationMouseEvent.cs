/*
 * GenericMouseEvent whose events pass a PunctuationPlaceHolder, as DoPunctuationClick expects.
 */
using EduUtils.Events;

namespace Games.Cap9.Game4
{
    public class PunctuationMouseEvent : GenericMouseEvent<PunctuationPlaceHolder>
    {

    }
}
