/*
 * Contract for any object that can receive a stun call.
 */
namespace Frantics
{
    public interface IStunnable
    {
        void Stun();
    }
}
