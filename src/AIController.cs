namespace HyperCasual.Gameplay.SnowballThrow
{
    /// <summary>
    /// An enemy's behaviour as AIInputWrapper holds it: set up once with Init, then Update every
    /// frame.
    /// </summary>
    public interface AIController
    {
        void Init(AIInputWrapper input, BallHolderController character, int normalMask, int fieldMask);
        void Update();
    }
}
