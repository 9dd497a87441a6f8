/*
 * Progress callbacks: Start takes a step size, plus Update and Finish.
 */
namespace UsdDataConverter.Interfaces
{
    public interface IProgressReporter
    {
        void Update();

        void Start(int stepSize);

        void Finish();
    }
}
