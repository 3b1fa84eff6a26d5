// Stands in for the Xirr library, which no registry here serves. It holds only what the service
// calls: the annual rate at which dated cash flows are worth zero today (XIRR).
using System;
using System.Linq;

namespace Xirr
{
    public class CashFlow
    {
        public CashFlow(decimal amount, DateTime date)
        {
            Amount = (double)amount;
            Date = date;
        }

        public double Amount { get; }

        public DateTime Date { get; }
    }

    public enum ApproximateResultKind
    {
        Converged,
        NotConverged,
        NoRoot
    }

    public class AlgorithmResult<TKind, TValue>
    {
        public AlgorithmResult(TKind kind, TValue value)
        {
            Kind = kind;
            Value = value;
        }

        public TKind Kind { get; }

        public TValue Value { get; }
    }

    public static class Algorithms
    {
        /// <summary>
        /// The rate r at which the sum of amount / (1 + r)^(days since the first flow / 365) is
        /// zero: Newton's method from 10%, and bisection where Newton leaves the range or does
        /// not settle. Flows that never change sign have no such rate; the kind then says
        /// NoRoot and the value is 0.
        /// </summary>
        public static AlgorithmResult<ApproximateResultKind, double> CalculateXIRR(CashFlow[] flows, double tolerance, int maxIterations)
        {
            if (!flows.Any(f => f.Amount > 0) || !flows.Any(f => f.Amount < 0))
                return new AlgorithmResult<ApproximateResultKind, double>(ApproximateResultKind.NoRoot, 0);

            DateTime first = flows.Min(f => f.Date);
            double[] years = flows.Select(f => (f.Date - first).TotalDays / 365).ToArray();
            Func<double, double> value = r => flows.Select((f, i) => f.Amount / Math.Pow(1 + r, years[i])).Sum();
            Func<double, double> slope = r => flows.Select((f, i) => -years[i] * f.Amount / Math.Pow(1 + r, years[i] + 1)).Sum();

            double rate = 0.1;
            for (int i = 0; i < maxIterations; i++)
            {
                double next = rate - value(rate) / slope(rate);
                if (double.IsNaN(next) || double.IsInfinity(next) || next <= -1)
                    break;
                if (Math.Abs(next - rate) < tolerance)
                    return new AlgorithmResult<ApproximateResultKind, double>(ApproximateResultKind.Converged, next);
                rate = next;
            }

            double low = -0.99, high = 1;
            while ((value(low) < 0) == (value(high) < 0) && high < 1e6)
                high *= 2;
            if ((value(low) < 0) == (value(high) < 0))
                return new AlgorithmResult<ApproximateResultKind, double>(ApproximateResultKind.NoRoot, 0);

            for (int i = 0; i < maxIterations; i++)
            {
                double middle = (low + high) / 2;
                if (high - low < tolerance)
                    return new AlgorithmResult<ApproximateResultKind, double>(ApproximateResultKind.Converged, middle);
                if ((value(middle) < 0) == (value(low) < 0))
                    low = middle;
                else
                    high = middle;
            }
            return new AlgorithmResult<ApproximateResultKind, double>(ApproximateResultKind.NotConverged, (low + high) / 2);
        }
    }
}
