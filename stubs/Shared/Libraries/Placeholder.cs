namespace Akavache { }
