// Stand-in for MvvmCross's fluent binding set (MvvmCross.Binding.BindingContext):
// owner.CreateBindingSet<TOwner, TSource>().Bind(target).For(x => x.Prop).To(vm => vm.Path); Apply().
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MvvmCross.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
            where TOwningTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget owner;
        readonly List<(object target, MvxBindingDescription description)> pending = new List<(object, MvxBindingDescription)>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            this.owner = owner;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var fluent = new MvxFluentBindingDescription<TTarget, TSource>();
            pending.Add((target, fluent.Description));
            return fluent;
        }

        /// <summary>Makes the bindings in the owner's binding context, against its data context.</summary>
        public void Apply()
        {
            foreach (var (target, description) in pending)
                owner.BindingContext.AddBinding(target, description);
            pending.Clear();
        }
    }

    /// <summary>
    /// This stub offers only For and To. The MvvmCross fluent description also has WithConversion
    /// and mode setters such as TwoWay. A fluent binding made here therefore always has no
    /// converter and the Default mode.
    /// </summary>
    public class MvxFluentBindingDescription<TTarget, TSource>
    {
        public MvxBindingDescription Description { get; } = new MvxBindingDescription { SourcePath = string.Empty };

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            Description.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
            => For(PathOf(targetProperty.Body));

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath)
        {
            Description.SourcePath = sourcePath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
            => To(PathOf(sourceProperty.Body));

        /// <summary>"A.B.C" from x => x.A.B.C (boxing conversions skipped).</summary>
        static string PathOf(Expression body)
        {
            var names = new List<string>();
            var current = body;
            while (current is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
                current = unary.Operand;
            while (current is MemberExpression member)
            {
                names.Insert(0, member.Member.Name);
                current = member.Expression;
            }
            // An indexer such as x => x.Items[0] throws here. MvvmCross's expression parser also
            // accepts indexers.
            if (!(current is ParameterExpression))
                throw new ArgumentException($"Expected a property path, got {body}");
            return string.Join(".", names);
        }
    }
}
