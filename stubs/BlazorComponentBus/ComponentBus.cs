// Stand-in for BlazorComponentBus (not served by any registry): the message bus components are
// handed. The project injects it and calls none of its members, so it holds none.
namespace BlazorComponentBus;

public class ComponentBus
{
}
