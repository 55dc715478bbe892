/*
 * Creates a state-dependent action controller seeded with an initial state; State needs a
 * parameterless constructor.
 */
namespace Interfaces
{
    public interface IControlStateDependendActionsFactory
    {
        IControlStateDependActions<State> Create<State>(State init) where State : new();
    }
}
