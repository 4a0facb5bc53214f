/// <summary>
/// Anything whose health can be raised by a given amount.
/// </summary>
public interface IHealable {
    void Heal(float amount);
}
