using System;


public class ShuffleBag<T>
{
    private System.Random m_random;
    private T[] m_bag;
    private int m_cursor = -1;

    public ShuffleBag(T[] array)
    {
        m_random = new System.Random();
        m_bag = array;
        m_cursor = m_bag.Length - 1;
    }

    public T Next()
    {
        // if this is first time, or we reached the end
        if (m_cursor < 1)
        {
            m_cursor = m_bag.Length - 1;
            return m_bag[0];
        }
        else
        {
            // Picks from the unused part, indices 0 to m_cursor; the chosen item is swapped behind
            // the cursor.
            int sPosition = m_random.Next(0, m_cursor + 1);
            T t = m_bag[sPosition];

            // if position is last item, last item = last item - 1
            // else swap current position and last item
            m_bag[sPosition] = m_bag[m_cursor];
            m_bag[m_cursor] = t;
            m_cursor--;
            return t;
        }
    }
}
