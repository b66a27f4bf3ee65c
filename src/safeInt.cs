// An int kept xor-masked in memory with a random mask per value.
public struct safeInt {
	int v, m;

	public static implicit operator safeInt(int i) {
		int m = System.Random.Shared.Next();
		return new safeInt { v = i ^ m, m = m };
	}

	public static implicit operator int(safeInt s) {
		return s.v ^ s.m;
	}

	public static safeInt operator ++(safeInt s) {
		return (int)s + 1;
	}

	public override string ToString() {
		return ((int)this).ToString();
	}

	public string ToString(string format) {
		return ((int)this).ToString(format);
	}
}
