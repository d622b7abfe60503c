using System;
using System.Windows.Forms;

namespace GalmeNex {
    /// <summary>
    /// VcpuStack is a component of isoNS that provide basic functionality of Math.
    /// Push a Number ( value of axis or var ) on the stack
    /// Pop and take the associated value
    /// Peek reads the value at a position counted from the first value put on the stack
    /// </summary>
    public class VcpuStack {
        /// <summary>
        /// Fixed capacity of 500 values. Punt is both the count of stored values and the index of
        /// the next free slot.
        /// </summary>
        private const int MAX_STACK_SIZE = 500;
        private double[] StArray;
        /// <summary>
        /// Punt points to the top of the stack.
        /// </summary>			
        public int Punt;
        private readonly Vcpu MyCpu;		// Return a Cpu Reference
        public VcpuStack(Vcpu _MyCpu) {
            MyCpu = _MyCpu;
            StArray = new double[MAX_STACK_SIZE];
            PuntStack = 0;
        }
        /// <summary>
        /// PuntStack return the top of the stack.
        /// </summary>
        public int PuntStack {
            get {
                return Punt;
            }
            set {
                Punt = value;
            }
        }
        /// <summary>
        /// Return a value from the stack
        /// </summary>
        /// <returns></returns>
        public double Pop() {
            try {
                // Pre-decrement returns the last pushed value. An index out of range is reported
                // as StackFull and returns 0.
                return StArray[--Punt];
            } catch {
                MyCpu.RunTimeError = RunError.StackFull;
                return 0;
            }
        }
        /// <summary>
        /// Putting a value on the staxk
        /// </summary>
        /// <param name="Val">Value to putting on the stack</param>
        public void Push(double Val) {
            try {
                // Post-increment writes the value, then advances. Pushing a 501st value raises
                // StackFull.
                StArray[Punt++] = Val;
            } catch {
                MyCpu.RunTimeError = RunError.StackFull;
                return;
            }
        }
        /// <summary>
        /// Look at the value at a position counted from the bottom of the stack
        /// </summary>
        /// <param name="Pos">Position of the value in the stack, 0 is the first value put on the stack</param>
        /// <returns></returns>
        public double Peek(int Pos) {

            try {
                // Peek counts from the bottom and ignores Punt, so Pos 0 is the first value
                // pushed.
                return StArray[Pos];
            } catch {
                MyCpu.RunTimeError = RunError.StackFull;
                return 0;
            }
        }

        /// <summary>
        /// Search in the stack and mofify the value in the right position from the last value on the stack
        /// </summary>
        /// <param name="Pos">Position</param>
        /// <param name="Value">Value to assing</param>
        public void Assign(int Pos, double Value) {
            try {
                // Assign counts from the top: Pos 0 is the last value pushed. With Punt 5, Pos 1
                // writes slot 3.
                StArray[Punt - Pos - 1] = Value;
            } catch {
                MyCpu.RunTimeError = RunError.StackFull;
                return;
            }

        }
        /// <summary>
        /// Remove from the stack n element
        /// </summary>
        /// <param name="Value">Number of element to remove</param>
        public void Remove(int Value) {
            // Drops the top Value items by moving Punt only. The slots keep their old contents.
            Punt -= Value;
        }
    }
}
