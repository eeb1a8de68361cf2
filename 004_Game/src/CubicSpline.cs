/// <summary>
/// Builds a natural cubic spline through key/value pairs and evaluates it. BuildSpline solves a
/// tridiagonal system for the second derivatives, with zero at both ends. It then stores, for each
/// segment, the coefficients of a cubic anchored at the segment's right-hand key. GetValue
/// binary-searches for the segment and evaluates that cubic, extrapolating with the end segments
/// outside the key range.
/// </summary>
public class CubicSpline
{

    private struct SplineTuple
    {
        public float x, a, b, c, d;
    };
    SplineTuple[] splines;

    public CubicSpline()
    {
        this.splines = null;
    }

    public CubicSpline(float[] key, float[] value)
    {
        BuildSpline(key, value);
    }

    /// <summary>
    /// Uses the shorter of the two arrays. Keys must be strictly increasing, since each step
    /// divides by key differences, and at least two points are needed, because fewer makes an
    /// allocation or an index throw. With exactly two points the loops are skipped and the result
    /// is a straight line.
    /// </summary>
    public void BuildSpline(float[] key, float[] value)
    {
        int count = key.Length >= value.Length ? value.Length : key.Length;
        int lastIndex = count - 1;
        this.splines = new SplineTuple[count];
        float[] alpha = new float[lastIndex];
        float[] beta = new float[lastIndex];
        for (int index = 0; index < count; ++index)
        {
            this.splines[index].x = key[index];
            this.splines[index].a = value[index];
        }
        this.splines[0].c = this.splines[lastIndex].c = 0.0f;
        alpha[0] = beta[0] = 0.0f;
        // Forward sweep: alpha and beta hold the elimination factors, and the next loop
        // fills c by back substitution.
        for (int index = 1; index < lastIndex; ++index)
        {
            float stepBefore = key[index] - key[index - 1];
            float stepAfter = key[index + 1] - key[index];
            float diagonal = (float)(2.0 * ((double)stepBefore + (double)stepAfter));
            float rightSide = (float)(6.0 * (((double)value[index + 1] - (double)value[index]) / (double)stepAfter - ((double)value[index] - (double)value[index - 1]) / (double)stepBefore));
            float inverse = (float)(1.0 / ((double)stepBefore * (double)alpha[index - 1] + (double)diagonal));
            alpha[index] = -stepAfter * inverse;
            beta[index] = (float)(((double)rightSide - (double)stepBefore * (double)beta[index - 1]) * ((double)inverse));
        }
        for (int index = count - 2; index > 0; --index)
        {
            this.splines[index].c = alpha[index] * this.splines[index + 1].c + beta[index];
        }
        beta = null;
        alpha = null;
        for (int index = lastIndex; index > 0; --index)
        {
            float stepBefore = key[index] - key[index - 1];
            this.splines[index].d = (this.splines[index].c - this.splines[index - 1].c) / stepBefore;
            this.splines[index].b = (float)((double)stepBefore * (2.0 * (double)this.splines[index].c + (double)this.splines[index - 1].c) / 6.0 + ((double)value[index] - (double)value[index - 1]) / (double)stepBefore);
        }
        for (int index = 0; index < count; ++index)
        {
            // Until here c held the second derivative; halving it turns it into the dx²
            // coefficient that GetValue uses.
            this.splines[index].c *= 0.5f;
        }
    }

    private const float DIV6 = .166666666666666666f; //= 1/6;

    public float GetValue(float key)
    {
        if (this.splines == null)
            return 0.0f;
        int length = this.splines.Length;
        if (length < 2)
            return 0.0f;

        SplineTuple splineTuple;

        if (key <= this.splines[0].x)
            splineTuple = this.splines[1];
        else if (key >= this.splines[length - 1].x)
        {
            splineTuple = this.splines[length - 1];
        }
        else
        {
            int low = 0;
            int high = length - 1;
            while (low + 1 < high)
            {
                int middle = low + (high - low) / 2;
                if (key > this.splines[middle].x)
                    low = middle;
                else
                    high = middle;
            }
            splineTuple = this.splines[high];
        }
        float dx = key - splineTuple.x;
        // dx is negative inside a segment, because x is its right-hand key. Example: keys {0,1,2}
        // with values {0,1,0} give segment 1 the values a=1, b=0, c=-1.5, d=-3. For key 0.5,
        // dx=-0.5, and 1 + (0 + (-1.5 + 0.25)(-0.5))(-0.5) = 0.6875.
        return splineTuple.a + (splineTuple.b + (splineTuple.c + splineTuple.d * dx * DIV6) * dx) * dx;
    }

}
