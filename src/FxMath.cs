using System;
using UnityEngine;

/// <summary>
/// Fixed Point Class
/// </summary>
public class FxMath
{
    /// <summary>
    /// Values are 20.12 fixed point: One = 1 &lt;&lt; 12 = 4096, so 1.5 is 6144.
    /// </summary>
    public const int SHIFT = 12;

    public const int Two = 8192;
    public const int One = 4096;
    public const int Half = 2048;
    public const int Quarter = 1024;
    public const int Eighth = 512;
    public const int Zero = 0;
    /// <summary>
    /// The int range divided by 4096 gives about ±524287.999, which bounds the float forms.
    /// </summary>
    public const int MaxValueFx = 2147479551;
    public const float MaxValueFloat = 524287f;
    public const int MinValueFx = -2147479552;
    public const float MinValueFloat = -524287f;
    public const int RadToDeg = 234683;

    public const int PI = 12868;
    public const int PI_Half = PI / 2;
    /// <summary>
    /// 2π as 3217*8 = 25736, one short of 2*PI = 25736 only by rounding of PI.
    /// </summary>
    public const int PI_2 = 3217 * 8;
    private const int PI_OneDotHalf = 19302;


    /// <summary>
    /// Sine of whole degrees 0 to 90 scaled by 4096; index 30 is 2048, i.e. 0.5.
    /// </summary>
    private static int[] SIN_TABLE = new int[] { 0, 71, 142, 214, 285, 357, 428, 499, 570, 641, 711, 781, 851, 921, 990, 1060
                                                 ,1128, 1197, 1265, 1333, 1400, 1468, 1534, 1600, 1665, 1730, 1795, 1859, 1922, 1985, 2048, 2109
                                                 ,2170, 2230, 2290, 2349, 2407, 2464, 2521, 2577, 2632, 2686, 2740, 2793, 2845, 2896, 2946, 2995
                                                 ,3043, 3091, 3137, 3183, 3227, 3271, 3313, 3355, 3395, 3434, 3473, 3510, 3547, 3582, 3616, 3649
                                                 ,3681, 3712, 3741, 3770, 3797, 3823, 3849, 3872, 3895, 3917, 3937, 3956, 3974, 3991, 4006, 4020
                                                 ,4033, 4045, 4056, 4065, 4073, 4080, 4086, 4090, 4093, 4095, 4096 };

    public static float ToFloat(int fx)
    {
        return (float)(fx / (double)4096);
    }

    /// <summary>
    /// This will strip off the fixed point part, and return the integer part as a int.
    /// </summary>
    public static int ToInt(int fx)
    {
        // Arithmetic shift floors toward negative infinity: -1.5 (-6144) gives -2.
        return fx >> SHIFT;
    }

    public static int ToFixed(float fl)
    {
        return (int)Math.Round(fl * (double)4096);
    }

    public static int DegToRadians(int degreesFx)
    {
        return Div(degreesFx, RadToDeg);
    }

    public static int RadToDegrees(int radiansFx)
    {
        return Mul(radiansFx, RadToDeg);
    }

    /// <summary>
    /// pre decimal
    /// </summary>
    public static int FromParts(int PreDecimal, int PostDecimal)
    {
        // Decimals are read as thousandths: FromParts(1, 500) = 4096 + 2048 = 1.5.
        int value = ToFixed(PreDecimal);
        if (PostDecimal != 0)
            value += ToFixed(PostDecimal) / 1000;
        return value;
    }
    
    public static int Mul(int a, int b)
    {
        // Widened to long so the product of two fixed values does not overflow before the shift.
        return (int)(((long)a * (long)b) >> SHIFT);
    }

    public static int Div(int a, int divisor)
    {
        // Shifted in long before dividing to keep the 12 fraction bits; a zero divisor throws
        // DivideByZeroException.
        return (int)(((long)a << SHIFT) / divisor);
    }

    /// <summary>
    /// Fixed point integer square root using Newton's algorithm
    /// http://en.wikipedia.org/wiki/Integer_square_root
    /// </summary>
    /// <param name="a">Non negative(0+) fixed point integer</param>
    /// <param name="numberOfIterations">The number of times you want to iterate</param>
    public static int Sqrt(int a, int numberOfIterations)
    {
        if (a < 0)
        {
            throw new System.ArithmeticException("Input Error - less than zero");
        }
        else if (a == Zero)
        {
            return Zero;
        }
        else
        {
            // Starting guess (a+1)/2 in fixed point; Newton step averages the guess with a/guess.
            int guess1 = ((a + One) >> 1);
            for (int i = 0; i < numberOfIterations; i++)
            {
                guess1 = (guess1 + Div(a, guess1)) >> 1;
            }
            // a was checked non-negative earlier, so this branch cannot be reached.
            if (a < Zero)
            {
                throw new System.ArithmeticException("Overflow");
            }
            else
            {
                return guess1;
            }
        }
    }


    /// <summary>
    /// Guess the number of iterations
    /// </summary>
    public static int Sqrt(int a)
    {
        byte iterations = 8;

        // Larger inputs start further from the root and get more iterations.
        if (a > 100 * One)
        {
            iterations = SHIFT;
        }

        if (a > 1000 * One)
        {
            iterations = 16;
        }

        return Sqrt(a, iterations);
    }

    /// <summary>
    /// Performs an accurate fixed point sin operation
    /// result is between -4096(-1) to 4096(1)
    /// any input angle is normalized into 0 to 25736(2PI)
    /// Uses a look up table and linear interpolation
    /// </summary>
    /// <param name="i">Input angle represented as an integer also known as fixed points</param>
    public static int Sin(int i)
    {
        // j holds tenths of a degree, used for interpolation between table entries.
        int j = 0;
        //Normalize negative inputs. UNTIL i is within range
        while (i < 0)
        {
            i += PI_2; //add 2pi
        }
        //Normalize > 2PI
        if (i > PI_2) //if i points past 2pi..
        {
            i %= PI_2; //modulo will loop it back
        }
        // Exact multiples of π/2 skip the tenths so they read straight from the table.
        if (i != 0 && i != PI_Half && i != PI && i != PI_OneDotHalf && i != PI_2)
        {
            //Tenths of a degree beyond the whole degrees
            //We take the angle in 10th of degrees, then subtract the whole degrees as 10ths
            int degreesAsTenths = Mul(Mul(i, 10), 23468);
            // Degrees times 100 minus whole tenths times 10 leaves the tenths digit; 23468 is
            // 180/π scaled by 4096 divided by 10.
            j = Mul(Mul(i, 100), 23468) - Mul(degreesAsTenths, 10);
        }
        //convert to whole degrees
        int degrees = Mul(Mul(i, 10), 23468);
        if (degrees <= 90) //First Quad
        {
            return sin_lookup(degrees, j);
        }
        else if (degrees <= 180) //2nd Quad
        {
            return sin_lookup(180 - degrees, j);
        }
        else if (degrees <= 270) //3rd Quad
        {
            return -sin_lookup(degrees - 180, j);
        }
        else //4th quad
        {
            return -sin_lookup(360 - degrees, j);
        }
    }

    static int sin_lookup(int i, int j)
    {
        // Index 90 has no next entry, so no interpolation there.
        if (j > 0 && j < 10 && i < 90) //Linear Interpolation
        {
            return SIN_TABLE[i] + Mul(Div(SIN_TABLE[i + 1] - SIN_TABLE[i], 10), j); //interpolate between integer values
        }
        else //no interpolation
        {
            return SIN_TABLE[i];
        }
    }

    public static int Cos(int i)
    {
        // cos(x) = sin(x + π/2).
        return Sin(i + PI_Half);
    }

    [Obsolete("This is WIP")]
    public static int Tan(int i)
    {
        int cosResult = Cos(i);

        if (cosResult == 0)
        {
            // Returned where cosine is zero instead of dividing by zero.
            return MinValueFx;
        }
        else
        {
            return Div(Sin(i), cosResult);
        }
    }

    /// <summary>
    /// Performs an fast fixed point arc sin operation
    /// Input between -4096(-1) to 4096(1)
    /// Returns between -PI/2 and PI/2 radians as fixed point
    /// Uses a polynomial approximation
    /// </summary>
    public static int Asin(int F)
    {
        #region Optimized
        bool isNegative = F < 0 ? true : false;
        F = Mathf.Abs(F);
        if (F > One)
            throw new System.ArithmeticException("Bad Asin Input:" + ToFloat(F));

        // Polynomial coefficients of the approximation applied in Horner form, shifting after each
        // step to stay in 12 fraction bits.
        int F0 = 35 * F;
        F0 = ((F0 - 599880) >> SHIFT) * F;
        F0 = ((F0 + 1420468) >> SHIFT) * F;
        F0 = ((F0 - 3592413) >> SHIFT) * F;
        F0 = (F0 + 26353447) >> SHIFT;
        // asin(x) ≈ π/2 − sqrt(1−x)·P(x).
        int Result = PI_Half - Mul(Sqrt(One - F), F0);

        return isNegative ? -Result : Result;
        #endregion
    }

    public static int Atan(int F)
    {
        // atan(x) = asin(x / sqrt(1+x²)); past |x| = 1 it uses atan(x) = ±π/2 − atan(1/x), so Mul(F,F) cannot overflow.
        if (F > One || F < -One)
            return (F > 0 ? PI_Half : -PI_Half) - Atan(Div(One, F));
        return Asin(Div(F, Sqrt(One + Mul(F, F))));
    }

    public static int Atan2(int F1, int F2)
    {
        if (F2 == 0 && F1 == 0)
            return 0;

        // A zero F2 skips the division; its branch below needs no quotient.
        int asDecimal = F2 == 0 ? 0 : Div(F1, F2);
        int radians = 0;

        if (F2 > 0)
            radians = Atan(asDecimal);
        else if (F2 < 0)
        {
            // Left half-plane: reflect by π with the sign following F1.
            if (F1 >= 0)
                radians = PI - Atan(Mathf.Abs(asDecimal));
            else
                radians = -(PI - Atan(Mathf.Abs(asDecimal)));
        }
        else
            radians = (F1 >= 0) ? PI_Half : -PI_Half;

        return radians;
    }
}
