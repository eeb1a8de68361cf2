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
        int num1 = key.Length >= value.Length ? value.Length : key.Length;
        int num2 = num1 - 1;
        this.splines = new SplineTuple[num1];
        float[] numArray1 = new float[num2];
        float[] numArray2 = new float[num2];
        for (int index = 0; index < num1; ++index)
        {
            this.splines[index].x = key[index];
            this.splines[index].a = value[index];
        }
        this.splines[0].c = this.splines[num2].c = 0.0f;
        numArray1[0] = numArray2[0] = 0.0f;
        // Forward sweep: numArray1 and numArray2 hold the elimination factors, and the next loop
        // fills c by back substitution.
        for (int index = 1; index < num2; ++index)
        {
            float num3 = key[index] - key[index - 1];
            float num4 = key[index + 1] - key[index];
            float num5 = num3;
            float num6 = (float)(2.0 * ((double)num3 + (double)num4));
            float num7 = num4;
            float num8 = (float)(6.0 * (((double)value[index + 1] - (double)value[index]) / (double)num4 - ((double)value[index] - (double)value[index - 1]) / (double)num3));
            float num9 = (float)(1.0 / ((double)num5 * (double)numArray1[index - 1] + (double)num6));
            numArray1[index] = -num7 * num9;
            numArray2[index] = (float)(((double)num8 - (double)num5 * (double)numArray2[index - 1]) * ((double)num9));
        }
        for (int index = num1 - 2; index > 0; --index)
        {
            this.splines[index].c = numArray1[index] * this.splines[index + 1].c + numArray2[index];
        }
        numArray2 = (float[])null;
        numArray1 = (float[])null;
        for (int index = num2; index > 0; --index)
        {
            float num3 = key[index] - key[index - 1];
            this.splines[index].d = (this.splines[index].c - this.splines[index - 1].c) / num3;
            this.splines[index].b = (float)((double)num3 * (2.0 * (double)this.splines[index].c + (double)this.splines[index - 1].c) / 6.0 + ((double)value[index] - (double)value[index - 1]) / (double)num3);
        }
        for (int index = 0; index < num1; ++index)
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
            int index1 = 0;
            int index2 = length - 1;
            while (index1 + 1 < index2)
            {
                int index3 = index1 + (index2 - index1) / 2;
                if ((double)key > (double)this.splines[index3].x)
                    index1 = index3;
                else
                    index2 = index3;
            }
            splineTuple = this.splines[index2];
        }
        float num = key - splineTuple.x;
        // dx is negative inside a segment, because x is its right-hand key. Example: keys {0,1,2}
        // with values {0,1,0} give segment 1 the values a=1, b=0, c=-1.5, d=-3. For key 0.5,
        // dx=-0.5, and 1 + (0 + (-1.5 + 0.25)(-0.5))(-0.5) = 0.6875.
        return splineTuple.a + (splineTuple.b + (splineTuple.c + splineTuple.d * num * DIV6) * num) * num;
    }

}
