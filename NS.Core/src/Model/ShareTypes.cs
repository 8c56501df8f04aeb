/*
 * Enumerates two kinds of share: NotableThing is zero and SiteMark is one.
 */
namespace NS.Core.Model;

public enum ShareTypes
{
    NotableThing,
    SiteMark
}
