// Replacement of the maker's helper library: the two observer families (GeneralSources.Observer).
using System.Collections.Generic;

namespace GeneralSources.Observer.Complex
{
    public interface IObserver
    {
        void Update(Subject subject, object reason);
    }

    /// <summary>Marks an observer that is a window.</summary>
    public interface IGuiObserver : IObserver { }

    public class Subject
    {
        readonly List<IObserver> observers = new List<IObserver>();

        public void AddObserver(IObserver observer)
        {
            lock (observers) if (!observers.Contains(observer)) observers.Add(observer);
        }

        public void RemoveObserver(IObserver observer)
        {
            lock (observers) observers.Remove(observer);
        }

        public void UpdateObservers(string reason)
        {
            IObserver[] all;
            lock (observers) all = observers.ToArray();
            foreach (IObserver o in all) o.Update(this, reason);
        }
    }
}

namespace GeneralSources.Observer.Complex_With_Args
{
    public interface IObserver
    {
        void Update(Subject subject, object reason, object[] args);
    }

    /// <summary>Marks an observer that is a window.</summary>
    public interface IGuiObserver : IObserver { }

    /// <summary>A class that hands its observers to a Subject it holds.</summary>
    public interface IMemberSubject
    {
        void AddObserver(IObserver observer);
        void RemoveObserver(IObserver observer);
    }

    public class Subject
    {
        readonly List<IObserver> observers = new List<IObserver>();

        public void AddObserver(IObserver observer)
        {
            lock (observers) if (!observers.Contains(observer)) observers.Add(observer);
        }

        public void RemoveObserver(IObserver observer)
        {
            lock (observers) observers.Remove(observer);
        }

        public void UpdateObservers(string reason, object[] args)
        {
            IObserver[] all;
            lock (observers) all = observers.ToArray();
            foreach (IObserver o in all) o.Update(this, reason, args);
        }
    }
}
