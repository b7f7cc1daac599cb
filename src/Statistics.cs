/*
 * Declares an empty Statistics class with only a default constructor.
 */
namespace ObsaRa
{
    public class Statistics
    {
        public Statistics()
        {
        }
    }
}
