/*
 * Subclass of CapitolInterface that adds no members of its own.
 */
using EduUtils.Interface.CapitolInterface;

public class Clasa2CapitolInterface : CapitolInterface
{
}
