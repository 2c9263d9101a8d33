// Stand-in for the old non-generic Math.NET (Iridium) Vector and Matrix, which no registry serves.
// Only the members the project calls; the storage and arithmetic are MathNet.Numerics' own.
using System;
using MathNet.Numerics.LinearAlgebra.Double;

namespace MathNet.Numerics.LinearAlgebra
{
    [Serializable]
    public class Vector
    {
        private readonly Vector<double> inner;

        private Vector(Vector<double> inner)
        {
            this.inner = inner;
        }

        public Vector(int length) : this(new DenseVector(length)) { }

        public Vector(double[] values) : this(DenseVector.OfArray(values)) { }

        public double this[int index]
        {
            get { return inner[index]; }
            set { inner[index] = value; }
        }

        public int Length { get { return inner.Count; } }

        public Vector Clone()
        {
            return new Vector(inner.Clone());
        }

        public double Sum()
        {
            return inner.Sum();
        }

        public Matrix ToColumnMatrix()
        {
            return new Matrix(inner.ToColumnMatrix());
        }

        public static Vector operator *(Vector v, double factor)
        {
            return new Vector(v.inner * factor);
        }

        public static Vector operator /(Vector v, double divisor)
        {
            return new Vector(v.inner / divisor);
        }
    }

    [Serializable]
    public class Matrix
    {
        private Matrix<double> inner;

        internal Matrix(Matrix<double> inner)
        {
            this.inner = inner;
        }

        public Matrix(int rows, int columns) : this(new DenseMatrix(rows, columns)) { }

        public double this[int row, int column]
        {
            get { return inner[row, column]; }
            set { inner[row, column] = value; }
        }

        public int RowCount { get { return inner.RowCount; } }

        /// <summary>Transposes this matrix in place.</summary>
        public void Transpose()
        {
            inner = inner.Transpose();
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(a.inner * b.inner);
        }

        /// <summary>The single column of this matrix as a vector.</summary>
        public Vector ToVector()
        {
            return new Vector(inner.Column(0).ToArray());
        }
    }
}
