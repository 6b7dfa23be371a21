/*
 * Runs a one-shot accuracy check of the FxMath routines against Unity's float math whenever the
 * execute flag is switched on, in edit mode or in play mode. Update builds a list of test
 * delegates, each paired with a cycle count, and calls each delegate that many times. For each
 * call it adds up the absolute difference between the FxMath result and the float target. Each
 * test method picks its own inputs, mostly random, and reports a name, target, tolerance and
 * result through out parameters. LogTestResult then writes one summary line per test to the
 * console.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FxMathTest : MonoBehaviour
{
    /// <summary>
    /// Every test fills in four values: a display name, the float reference value, the allowed
    /// absolute error, and the value computed through FxMath.
    /// </summary>
    public delegate void TestAction(out string testName, out float target, out float epsilon, out float result);
    /// <summary>
    /// Inspector toggle. Update runs the whole suite when it sees true and sets the flag back to
    /// false, so each switch gives exactly one run.
    /// </summary>
    public bool execute = false;

    public struct TestInstance
    {
        public TestAction action;
        /// <summary>
        /// How many times Update calls the action. The random tests use 1000 and the fixed boundary
        /// tests use 1.
        /// </summary>
        public int cycles;
    }

	void Start ()
    {

	}

    void TestFloatConversion(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "FloatConversion";
        // Checks that a value survives a ToFixed then ToFloat round trip within 0.0002. Inputs are
        // random within ±524287, the same bound Update clamps targets to.
        float num = UnityEngine.Random.Range(-524287f, 524287f);
        target = num;
        result = FxMath.ToFloat(FxMath.ToFixed(num));
        epsilon = 0.0002f;
    }

    void TestFloatMinValue(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "MinValueFloat";
        // Uses the lower bound of that range exactly, so a single cycle is enough.
        float num = -524287f;
        target = num;
        result = FxMath.ToFloat(FxMath.ToFixed(num));
        epsilon = 0.0002f;
    }

    void TestFloatMaxValue(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "MaxValueFloat";
        float num = 524287f;
        target = num;
        result = FxMath.ToFloat(FxMath.ToFixed(num));
        epsilon = 0.0002f;
    }

    void TestDiv(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Div";

        float num = UnityEngine.Random.Range(-524287f, 524287f);
        float num2 = UnityEngine.Random.Range(-524287f, 524287f);
        
        // num2 can land near zero, which makes the float quotient far larger than the range.
        // Update clamps this target to ±524287 before comparing.
        target = num / num2;

        result = FxMath.ToFloat(FxMath.Div(FxMath.ToFixed(num), FxMath.ToFixed(num2)));

        epsilon = 0.2f;
    }

    void TestMul(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Mul";

        // Each factor stays below sqrt(524286) in magnitude, so the product stays under 524286 and
        // inside the range. For example, 700 * 700 = 490000.
        float num = Mathf.Sqrt(524286f);
        float num2 = UnityEngine.Random.Range(-num, num);
        float num3 = UnityEngine.Random.Range(-num, num);

        target = num2 * num3;

        result = FxMath.ToFloat(FxMath.Mul(FxMath.ToFixed(num2), FxMath.ToFixed(num3)));

        epsilon = 0.2f;
    }

    void TestSqrt(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Sqrt";

        // Inputs are never negative, since Mathf.Sqrt returns NaN below zero and the error would
        // then be NaN.
        float num = UnityEngine.Random.Range(0, 524287f);

        target = Mathf.Sqrt(num);
        result = FxMath.ToFloat(FxMath.Sqrt(FxMath.ToFixed(num)));

        epsilon = 0.02f;
    }

    void TestSin(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Sin";
        
        // ±3π spans three full periods, so angles well outside one period are compared too.
        float num = UnityEngine.Random.Range(-3.0f * Mathf.PI, 3.0f * Mathf.PI);
        target = Mathf.Sin(num);
        result = FxMath.ToFloat(FxMath.Sin(FxMath.ToFixed(num)));

        epsilon = 0.15f;
    }

    void TestCos(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Cos";

        float num = UnityEngine.Random.Range(-3.0f * Mathf.PI, 3.0f * Mathf.PI);
        target = Mathf.Cos(num);
        result = FxMath.ToFloat(FxMath.Cos(FxMath.ToFixed(num)));

        epsilon = 0.15f;
    }

    void TestAsin(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Asin";

        // Asin is only defined on [-1, 1], so inputs are drawn from that interval.
        float num = UnityEngine.Random.Range(-1f, 1f);
        target = Mathf.Asin(num);
        result = FxMath.ToFloat(FxMath.Asin(FxMath.ToFixed(num)));

        epsilon = 0.1f;
    }

    void TestAtan(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Atan";

        float num = UnityEngine.Random.Range(-1f, 1f);
        target = Mathf.Atan(num);
        result = FxMath.ToFloat(FxMath.Atan(FxMath.ToFixed(num)));

        epsilon = 0.1f;
    }

    void TestAtan2(out string testName, out float target, out float epsilon, out float result)
    {
        testName = "Atan2";

        float num0 = UnityEngine.Random.Range(-524287f, 524287f);
        float num1 = UnityEngine.Random.Range(-524287f, 524287f);
        // Mathf.Atan2 takes y first, so num1 is y and num0 is x. FxMath.Atan2 is given the same
        // argument order.
        target = Mathf.Atan2(num1, num0);
        result = FxMath.ToFloat(FxMath.Atan2(FxMath.ToFixed(num1), FxMath.ToFixed(num0)));

        epsilon = 0.1f;
    }

	void Update ()
    {
        if (execute)
        {
            // Cleared before running, so the suite runs once per toggle.
            execute = false;
            List<TestInstance> testInstances = new List<TestInstance>();

            testInstances.Add(new TestInstance() { action = TestFloatConversion, cycles = 1000 });
            testInstances.Add(new TestInstance() { action = TestFloatMinValue, cycles = 1 });
            testInstances.Add(new TestInstance() { action = TestFloatMaxValue, cycles = 1 });
            testInstances.Add(new TestInstance() { action = TestMul, cycles = 1000 });
            testInstances.Add(new TestInstance() { action = TestDiv, cycles = 1000 });
            testInstances.Add(new TestInstance() { action = TestSqrt, cycles = 1000 });
            testInstances.Add(new TestInstance() { action = TestSin, cycles = 1000 });
            testInstances.Add(new TestInstance() { action = TestCos, cycles = 1000 });
            testInstances.Add(new TestInstance() { action = TestAsin, cycles = 1000 });
            testInstances.Add(new TestInstance() { action = TestAtan, cycles = 1000 });
            testInstances.Add(new TestInstance() { action = TestAtan2, cycles = 1000 });

            for (int j = 0; j < testInstances.Count; j++)
            {
                int i = 0;
                int failCount = 0;
                float totalError = 0f;
                // Min starts at float.MaxValue and max at float.MinValue (the most negative
                // float), so the first sample's error replaces both.
                float minError = float.MaxValue;
                float maxError = float.MinValue;
                string str = "none";
                // The post-increment compares before adding, so the body runs exactly cycles
                // times. With cycles 1, the check 0 < 1 passes once, then 1 < 1 stops the loop.
                while (i++ < testInstances[j].cycles)
                {
                    float target;
                    float epsilon;
                    float result;
                    testInstances[j].action(out str, out target, out epsilon, out result);
                    // Only the target is clamped, not the result, so a test whose float answer
                    // leaves ±524287 is measured against the range edge.
                    target = Mathf.Clamp(target, -524287f, 524287f);
                    float error = Mathf.Abs(result - target);
                    // A sample fails when it misses by more than that test's epsilon. Its error
                    // still counts toward the total, min and max.
                    if (error > epsilon)
                    {
                        failCount++;
                    }
                    totalError = totalError + error;
                    minError = Mathf.Min(minError, error);
                    maxError = Mathf.Max(maxError, error);
                }
                
                // str holds the name written by the last call of the action.
                this.LogTestResult(str, failCount, (int) testInstances[j].cycles, totalError, minError, maxError);
            }
        }
	}

    private void LogTestFail(string testName, int testCycles, int testCount, float error)
    {
        Debug.Log(string.Concat(new object[]
        {
            "Test '", 
            testName,
            "' ", 
            testCount,
            "/",
            testCycles,
            " failed by: ", 
            error
        }));
    }

    /// <summary>
    /// Average error is totalError / testCycles, and Update always passes at least 1. The line
    /// starts with FAILED if any sample exceeded its epsilon, otherwise with Passed.
    /// </summary>
    private void LogTestResult(string testName, int failCount, int testCycles, float totalError, float minError, float maxError)
    {
        Debug.Log(string.Concat(new object[]
        {
            (failCount != 0) ? "FAILED" : "Passed",
            " Test '", 
            testName, 
            "'  Failure rate: ", 
            failCount, 
            "/", 
            testCycles, 
            " average error: ",
            totalError / (float)testCycles,
            " minError: ",
            minError,
            " maxError: ",
            maxError,
            " errorRange: ",
            maxError - minError,
            " total error: ",
            totalError
        }));
    }
	
}
