/*
 * Lets results appear after a pause: Awake forces the object active, and DelayActivation hides it
 * and uses Invoke to turn it back on after the given delay in seconds.
 */
using GalvoNor;

public class GenericRoundResults : BaseGameObject
{
    protected override void Awake()
    {
        base.Awake();

        // force on - to set hierarchies correct
        gameObject.SetActive(true);
    }

    public void DelayActivation(float delay)
    {
        gameObject.SetActive(false);
        Invoke("ActivateGameObject", delay);
    }

    private void ActivateGameObject()
    {
        gameObject.SetActive(true);
    }
}
