/*
 * Enumerates four kinds of notable thing, with implicit values zero through three.
 */
namespace NS.Core.Model;

public enum NotableThingTypes
{
    Map,
    Site,
    Asset,
    Record
}
