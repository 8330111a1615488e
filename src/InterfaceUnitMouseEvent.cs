/*
 * Non-generic serializable form of GenericMouseEvent for InterfaceUnit, adding no members.
 */
using EduUtils.Events;

[System.Serializable]
public class InterfaceUnitMouseEvent : GenericMouseEvent<InterfaceUnit>
{
}
