// Stand-in for Unity's UnityEngine.LineRenderer: keeps its points and gradient (headless engine, see DESIGN.md).
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public Gradient colorGradient = new Gradient();

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetPositions(Vector3[] points)
        {
            positions = (Vector3[])points.Clone();
        }
    }
}
