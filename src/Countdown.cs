namespace Utilities
{
    /// <summary>
    /// A repeating countdown driven by the frame time: Tick answers true each time the period runs out.
    /// </summary>
    public class Countdown
    {
        private readonly float _period;
        private float _left;

        public Countdown(float period)
        {
            _period = period;
            _left = period;
        }

        public bool Tick(float deltaTime)
        {
            _left -= deltaTime;
            if (_left > 0)
                return false;
            _left = _period;
            return true;
        }

        public void Restart()
        {
            _left = _period;
        }
    }
}
