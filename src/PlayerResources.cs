/// <summary>
/// Holds a resource count that never goes below zero, with spend and add as the ways to change it.
/// Each change clamps Amount at 0, so spending more than is held leaves 0. OnSpent receives the
/// negated delta and OnAdded the delta, but only when isDisplay is true. Both methods then call
/// Game.UpdateResources; spend does not call canSpend itself.
/// </summary>
public abstract class PlayerResources
{
    private int _amount;
    private int uiAmount;

    public delegate void deltaDelegate(int delta);

    public event deltaDelegate OnAdded;

    public event deltaDelegate OnSpent;

    protected PlayerResources(int initialAmount)
    {
        Amount = initialAmount;
    }

    public int Amount
    {
        get { return _amount; }
        protected set
        {
            _amount = value;
            if (_amount < 0)
                _amount = 0;
        }
    }

    public bool canSpend(int spendAmount)
    {
        return Amount >= spendAmount;
    }
	public void spend(int delta, bool isDisplay = false)
	{
	    Amount -= delta;
	    if (isDisplay && OnSpent != null)
	        OnSpent(-delta);
		Game.UpdateResources();
	}

	public void add(int delta, bool isDisplay = false)
	{
	    Amount += delta;
	    if (isDisplay && OnAdded != null)
	        OnAdded(delta);
		Game.UpdateResources();
	}
}
