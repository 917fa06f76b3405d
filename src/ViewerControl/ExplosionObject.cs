/*
 * Bundles a segment key with a transform matrix and a center point. The matrix and point are built
 * anew from the arguments rather than stored directly, and all three are read-only.
 */
using HPS;

namespace Assemble.Desktop.ViewerControl
{
	public class ExplosionObject
	{
		private SegmentKey key = null;
		private MatrixKit matrix = null;
		private HPS.Point center = null;

		public ExplosionObject(SegmentKey explodeKey, MatrixKit explodeMatrix, HPS.Point explodeCenter)
		{
			key = explodeKey;
			matrix = new MatrixKit(explodeMatrix);
			center = new HPS.Point(explodeCenter);
		}

		public SegmentKey Key
		{
			get { return key; }
		}

		public MatrixKit Matrix
		{
			get { return matrix; }
		}

		public HPS.Point Center
		{
			get { return center; }
		}
	}
}
