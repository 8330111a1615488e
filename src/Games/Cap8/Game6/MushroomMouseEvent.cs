/*
 * Specializes the generic mouse event for Mushroom, so doShroomClick receives the clicked mushroom
 * itself.
 */
using EduUtils.Events;

namespace Games.Cap8.Game6
{
    public class MushroomMouseEvent : GenericMouseEvent<Mushroom>
    {

    }
}
